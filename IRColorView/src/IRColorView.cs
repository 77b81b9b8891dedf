using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IRImageView;
using IRMeterLibrary;

namespace IRColorView
{
    /// <summary>
    /// The palette bar of the image in the picture box handed over by setIRLibrary (hottest colour
    /// at the top), with beside it the share of the image's pixels drawn in each colour, and the
    /// enabled isotherm bands marked along the bar. The bands are kept in the image's library;
    /// each band's change is passed on through onIrEqualTempUpdata.
    /// </summary>
    public class IRColorView : UserControl
    {
        public delegate void IrEqualTempViewUpdataEventHandler(uint fileHandle, string fileName, EqualTempObj eobj);
        public event IrEqualTempViewUpdataEventHandler onIrEqualTempUpdata;

        private IRPictureBoxLibrary irPic;
        private Irimage_data lib;
        private bool adding;

        public IRColorView()
        {
            Width = 140;
            Height = 280;
            IsVisibleChanged += (s, e) => InvalidateVisual();
        }

        public void setIRLibrary(IRPictureBoxLibrary pic)
        {
            irPic = pic;
            Attach();
        }

        // A band being added is not yet set (its limits are 0), so the library's report of it is
        // not passed on: the page would take those limits into its boxes.
        public void AddEqualTemp(EqualTempObj obj)
        {
            Attach();
            adding = true;
            try { lib.AddEqualTemp(obj); }
            finally { adding = false; }
        }

        public void UpataEqualTemp(int index, bool enable, float temp1, float temp2, Color color, EqualTempObj.EqualMode mode)
        {
            Attach();
            lib.UpataEqualTemp(index, enable, temp1, temp2, System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), mode);
        }

        // The picture box may replace its library when it opens an image, so the view follows
        // whichever library it holds now.
        private void Attach()
        {
            Irimage_data now = irPic == null ? null : irPic.IRImageLibrary;
            if (now == lib)
                return;
            if (lib != null)
            {
                lib.IrBimapUpdata -= Lib_IrBimapUpdata;
                lib.IrEqualTempUpdata -= Lib_IrEqualTempUpdata;
            }
            lib = now;
            if (lib != null)
            {
                lib.IrBimapUpdata += Lib_IrBimapUpdata;
                lib.IrEqualTempUpdata += Lib_IrEqualTempUpdata;
            }
            InvalidateVisual();
        }

        private void Lib_IrBimapUpdata(uint fileHandle, string fileName, System.Drawing.Bitmap bmp)
        {
            InvalidateVisual();
        }

        private void Lib_IrEqualTempUpdata(uint fileHandle, string fileName, EqualTempObj eobj)
        {
            if (!adding)
                onIrEqualTempUpdata?.Invoke(fileHandle, fileName, eobj);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            double w = ActualWidth, h = ActualHeight;
            dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(160, 0, 0, 0)), null, new Rect(0, 0, w, h));
            Attach();
            int[,] colors = lib == null ? null : lib.ColorArray;
            if (colors == null)
                return;
            int[] counts = lib.ColorStatistics;
            long total = 0;
            int max = 0;
            foreach (int c in counts)
            {
                total += c;
                if (c > max)
                    max = c;
            }
            int n = colors.GetLength(0);
            double top = 6, rowH = (h - 12) / n, barX = 4, barW = 16, histX = barX + barW + 6, histW = w - histX - 40;
            for (int i = 0; i < n; i++)
            {
                double y = top + (n - 1 - i) * rowH;
                Brush b = new SolidColorBrush(Color.FromRgb((byte)colors[i, 0], (byte)colors[i, 1], (byte)colors[i, 2]));
                dc.DrawRectangle(b, null, new Rect(barX, y, barW, rowH + 0.5));
                if (i < counts.Length && counts[i] > 0)
                    dc.DrawRectangle(b, null, new Rect(histX, y, histW * counts[i] / max, rowH + 0.5));
            }
            for (int k = 0; k < lib.EqualTempObjCount; k++)
            {
                EqualTempObj band = lib.GetEqualTempObj(k);
                if (!band.Enable)
                    continue;
                int lo = band.Mode == EqualTempObj.EqualMode.Less ? 0 : lib.TempToColorIndex(band.Temp1);
                int hi = band.Mode == EqualTempObj.EqualMode.Above ? n - 1 : lib.TempToColorIndex(band.Temp2);
                if (hi < lo)
                    continue;
                long inBand = 0;
                for (int i = lo; i <= hi && i < counts.Length; i++)
                    inBand += counts[i];
                Brush bb = new SolidColorBrush(Color.FromArgb(255, band.Color.R, band.Color.G, band.Color.B));
                double y1 = top + (n - 1 - hi) * rowH, y2 = top + (n - lo) * rowH;
                dc.DrawRectangle(bb, null, new Rect(0, y1, barX - 1, y2 - y1));
                dc.DrawText(Text((total == 0 ? 0 : inBand * 100.0 / total).ToString("0.0") + "%", bb), new Point(w - 38, (y1 + y2) / 2 - 7));
            }
        }

        private FormattedText Text(string s, Brush brush)
        {
            return new FormattedText(s, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }
}
