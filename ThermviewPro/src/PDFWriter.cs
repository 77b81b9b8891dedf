/*
 * Turns the report's page list into a PDF, touching the WPF controls only inside
 * Dispatcher.Invoke. CreatPDF first copies the cover's designer components into a PDFCover and
 * draws them on page one. It then opens each further image in an IRPictureBoxLibrary and draws the
 * sections its page's check boxes select. The drawing methods share the open image, the current
 * page's XGraphics and a vertical cursor y. Each section draws at y and then moves it down;
 * NewPage replaces the graphics and resets y. Progress is reported after every page, and with
 * (count, count) on both success and failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IRImageView;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ThermviewPro
{
    /// <summary>
    /// 导出PDF文件: the report ExcelWriter writes, on A4 pages in points. The cover is drawn as
    /// designed (595 x 842 units), then one page per image with the parts its check boxes show.
    /// </summary>
    public class PDFWriter
    {
        /// <summary>
        /// Receives the page just finished and the total, where the total counts the cover as a
        /// page.
        /// </summary>
        public delegate void ProgressDelegate(int currentPage, int countPage);
        public ProgressDelegate progressDelegate;

        /// <summary>
        /// These caption texts label the cells of the information block and the marks' table. Being
        /// static, they are shared by every writer. Any left empty draws an empty caption cell.
        /// </summary>
        public static string strFileName = "";
        public static string strSaveDate = "";
        public static string strSaveHour = "";
        public static string strMaxTemp = "";
        public static string strMinTemp = "";
        public static string strEmis = "";
        public static string strAmbient = "";
        public static string strRefTemp = "";
        public static string strHum = "";
        public static string strDistance = "";
        public static string strNo = "";
        public static string strAvgTemp = "";
        public static string strComment = "";

        /// <summary>
        /// These are A4 measurements in points: 40 + 515 + 40 = 595 wide, with a 40-point margin on
        /// both sides. DrawRow starts a new page once a row would pass 842 - 40 = 802.
        /// </summary>
        private const double PageHeight = 842, Margin = 40, ContentWidth = 515, RowHeight = 18;
        private static readonly XBrush CaptionBrush = new XSolidBrush(XColor.FromArgb(217, 217, 217));
        /// <summary>
        /// Shared drawing state: irbox is the image being drawn, gfx the current page, and y the
        /// top of the next section, in points from the page's top.
        /// </summary>
        private IRPictureBoxLibrary irbox;
        private PdfDocument document;
        private XGraphics gfx;
        private XFont font;
        private double y;

        public PDFWriter()
        {
        }

        /// <summary>
        /// Reads count and the page list inside Dispatcher.Invoke, so the method can run off the UI
        /// thread. Entry 0 of lstImgList is treated as the cover and entries 1 to count - 1 as
        /// images. Any exception is shown in a message box. In that case Save is not reached.
        /// </summary>
        public void CreatPDF(MainWindow mainWindow, string savePath)
        {
            // If the first Invoke fails before count is read, the failure path reports (0, 0).
            int count = 0;
            try
            {
                // The font resolver is registered before the first XFont is created.
                SystemFontResolver.Register();
                document = new PdfDocument();
                mainWindow.Dispatcher.Invoke(new Action(() =>
                {
                    count = mainWindow.pagelist.lstImgList.Count;
                    // Captions and values in the program's own UI font.
                    font = new XFont(mainWindow.FontFamily.Source, 9);
                    PageCover pc = mainWindow.pagelist.PageContentList[mainWindow.pagelist.lstImgList[0]] as PageCover;
                    PDFCover pdfcover = new PDFCover();
                    foreach (WPFDesigner.DesignerComponent dc in pc.designer)
                    {
                        System.Windows.Controls.Image img = dc.Content as System.Windows.Controls.Image;
                        System.Windows.Controls.TextBox txt = dc.Content as System.Windows.Controls.TextBox;
                        if (img != null)
                        {
                            pdfcover.ObjCollect.Add(new ImageObj
                            {
                                X = System.Windows.Controls.Canvas.GetLeft(img),
                                Y = System.Windows.Controls.Canvas.GetTop(img),
                                Width = img.ActualWidth,
                                Height = img.ActualHeight,
                                Image = (System.Drawing.Bitmap)Common.ImageSourceToImage(img.Source)
                            });
                        }
                        if (txt != null)
                        {
                            bool underline = false;
                            foreach (System.Windows.TextDecoration td in txt.TextDecorations)
                                underline |= td.Location == System.Windows.TextDecorationLocation.Underline;
                            pdfcover.ObjCollect.Add(new TextBoxObj
                            {
                                X = System.Windows.Controls.Canvas.GetLeft(txt),
                                Y = System.Windows.Controls.Canvas.GetTop(txt),
                                Width = txt.ActualWidth,
                                Height = txt.ActualHeight,
                                Text = txt.Text,
                                FontSize = txt.FontSize,
                                FontName = txt.FontFamily.ToString(),
                                VerticalAlignment = (int)txt.VerticalContentAlignment,
                                HorizontalAlignment = (int)txt.HorizontalContentAlignment,
                                IsBold = txt.FontWeight == System.Windows.FontWeights.Bold,
                                IsItalic = txt.FontStyle == System.Windows.FontStyles.Italic,
                                IsUnderLine = underline
                            });
                        }
                    }
                    // The cover's units match A4 points, so positions and sizes from the designer
                    // are drawn without scaling.
                    NewPage();
                    foreach (object obj in pdfcover.ObjCollect)
                    {
                        ImageObj io = obj as ImageObj;
                        if (io != null)
                            gfx.DrawImage(ToXImage(io.Image), io.X, io.Y, io.Width, io.Height);
                        TextBoxObj to = obj as TextBoxObj;
                        if (to != null)
                            DrawTextBox(to);
                    }
                    // The cover counts as page 1 of count.
                    if (progressDelegate != null)
                        progressDelegate(1, count);
                }));

                for (int i = 1; i < count; i++)
                {
                    // Invoke is synchronous, so the lambda reads the current i before the loop
                    // moves on.
                    mainWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        ImageControl item = mainWindow.pagelist.lstImgList[i];
                        // As in ExcelWriter: measurements and header from the file, choices from its page.
                        irbox = new IRPictureBoxLibrary();
                        // Size and pen width are set before OpenImage, so the image opens with
                        // them.
                        irbox.Width = 600;
                        irbox.Height = 600;
                        irbox.PenLineWidth = 2;
                        irbox.OpenImage(item.Path);
                        irbox.ShowIrObjType = IRObjShowType.OnlyShowTemp;
                        irbox.ImageShowType = 0;
                        // A page that has not yet been shown has no entry in PageContentList. A
                        // new PageRpt2 is built from the file, and the defaults of its check boxes
                        // decide the sections.
                        PageRpt2 pg = mainWindow.pagelist.PageContentList.ContainsKey(item)
                            ? mainWindow.pagelist.PageContentList[item] as PageRpt2
                            : new PageRpt2(item.Path, irbox);

                        NewPage();
                        DrawImages(pg.chk_IR.IsChecked == true, pg.chk_VL.IsChecked == true);
                        if (pg.chk_INF.IsChecked == true)
                            DrawInfo(item.Path);
                        if (pg.chk_Comment.IsChecked == true)
                        {
                            foreach (WPFDesigner.DesignerComponent dc in pg.designer)
                            {
                                // Only the component named PART_COMMENT is drawn as the comment.
                                if ((dc.Content as System.Windows.FrameworkElement).Name == "PART_COMMENT")
                                    DrawComment((dc.Content as CommentControl).txtComment.Text.Trim());
                            }
                        }
                        if (pg.chk_Data.IsChecked == true)
                            DrawTable();
                        if (progressDelegate != null)
                            progressDelegate(i + 1, count);
                        // Each image is closed after its page is drawn, before the next one is
                        // opened.
                        irbox.CloseImage();
                    }));
                    Thread.Sleep(10);
                }

                // The last page's graphics is disposed before Save. Earlier pages' graphics were
                // disposed by NewPage.
                gfx.Dispose();
                document.Save(savePath);
                if (progressDelegate != null)
                    progressDelegate(count, count);
            }
            catch (Exception ex)
            {
                // Still reports the end, so a progress display closes when export fails.
                if (progressDelegate != null)
                    progressDelegate(count, count);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Disposes the previous page's graphics before a new page gets its own. The cursor returns
        /// to the top margin.
        /// </summary>
        private void NewPage()
        {
            if (gfx != null)
                gfx.Dispose();
            PdfPage page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            y = Margin;
        }

        private static XImage ToXImage(System.Drawing.Bitmap bitmap)
        {
            // The bitmap is re-encoded as PNG and rewound to position 0, so XImage reads it from
            // the start.
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;
            return XImage.FromStream(ms);
        }

        /// <summary>
        /// A cover text box: its text wrapped to the box, aligned as in the box, clipped to it.
        /// </summary>
        private void DrawTextBox(TextBoxObj t)
        {
            // Style flags are OR-ed together; 0 means regular.
            XFontStyleEx style = (t.IsBold ? XFontStyleEx.Bold : 0) | (t.IsItalic ? XFontStyleEx.Italic : 0) | (t.IsUnderLine ? XFontStyleEx.Underline : 0);
            XFont f = new XFont(t.FontName, t.FontSize, style);
            XRect box = new XRect(t.X, t.Y, t.Width, t.Height);
            gfx.Save();
            // Clips to the box so long text is cut at its edges. Restore later removes the clip
            // for the drawing that follows.
            gfx.IntersectClip(box);
            // Text is inset 3 points from the top and from each side, so the wrap width is Width -
            // 6.
            double lineY = t.Y + 3;
            foreach (string line in Wrap(t.Text ?? "", f, t.Width - 6))
            {
                double w = gfx.MeasureString(line, f).Width;
                double x = t.HorizontalAlignment == 1 ? t.X + (t.Width - w) / 2 : t.HorizontalAlignment == 2 ? t.X + t.Width - 3 - w : t.X + 3;
                gfx.DrawString(line, f, XBrushes.Black, x, lineY, XStringFormats.TopLeft);
                lineY += f.GetHeight();
            }
            gfx.Restore();
        }

        /// <summary>
        /// Breaks text into lines no wider than width: at line breaks, else at the last space that
        /// fits, else between characters (text without spaces, as Chinese).
        /// </summary>
        private List<string> Wrap(string text, XFont f, double width)
        {
            // Measures with gfx, so a page must already be open.
            List<string> lines = new List<string>();
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string rest = paragraph;
                // The Length > 1 test ends the loop when a single character is wider than width.
                // That character then stands on a line of its own.
                while (gfx.MeasureString(rest, f).Width > width && rest.Length > 1)
                {
                    // Finds the longest prefix that fits, shrinking from Length - 1 and stopping
                    // at 1 even if one character does not fit.
                    int n = rest.Length - 1;
                    while (n > 1 && gfx.MeasureString(rest.Substring(0, n), f).Width > width)
                        n--;
                    // Searches backward from index n, so a space just after the fitting prefix
                    // also counts. For "ab cd" with "ab c" fitting, n = 4 and the space is at 2,
                    // giving the line "ab" and the rest "cd".
                    int space = rest.LastIndexOf(' ', n);
                    // A space at index 0 is ignored, since breaking there would add an empty line
                    // and make no progress.
                    if (space > 0)
                        n = space;
                    lines.Add(rest.Substring(0, n));
                    rest = rest.Substring(n).TrimStart(' ');
                }
                // Whatever remains fits. An empty paragraph adds an empty line, so blank lines are
                // kept.
                lines.Add(rest);
            }
            return lines;
        }

        /// <summary>
        /// Draws at the current y and leaves y unchanged; callers advance it. A caption's fill is
        /// drawn before the border so the border stays visible.
        /// </summary>
        private void DrawCell(string text, double x, double w, double h, bool caption)
        {
            XRect r = new XRect(x, y, w, h);
            if (caption)
                gfx.DrawRectangle(CaptionBrush, r);
            gfx.DrawRectangle(XPens.Gray, r);
            gfx.DrawString(text ?? "", font, XBrushes.Black, r, XStringFormats.Center);
        }

        /// <summary>
        /// The infrared picture with its marks on the left, the visible one on the right, each
        /// fitted into 250 x 200 keeping its proportions.
        /// </summary>
        private void DrawImages(bool showIR, bool showVis)
        {
            // With neither picture selected, the section takes no vertical space.
            if (!(showIR | showVis))
                return;
            if (showIR)
                DrawFitted(irbox.GetIRDrawImage(), Margin);
            // A file without a visible picture leaves that half empty.
            if (showVis && irbox.VisibleImage != null)
                DrawFitted(irbox.VisibleImage, Margin + 265);
            // Reserves the 200-point picture height plus a 10-point gap, even when only one
            // picture is drawn.
            y += 210;
        }

        private void DrawFitted(System.Drawing.Bitmap bitmap, double x)
        {
            // The smaller ratio makes the bitmap fit both limits, scaling it up or down. For 640 x
            // 480, the scale is min(0.39, 0.417) = 0.390625, so it is drawn at 250 x 187.5.
            double scale = Math.Min(250.0 / bitmap.Width, 200.0 / bitmap.Height);
            gfx.DrawImage(ToXImage(bitmap), x, y, bitmap.Width * scale, bitmap.Height * scale);
        }

        /// <summary>
        /// The image information in the rows and pairs ExcelWriter.InsertTableInfo writes.
        /// </summary>
        private void DrawInfo(string path)
        {
            // para supplies the distance, and header the emissivity, ambient and reflected
            // temperatures, and humidity.
            IRMeterLibrary.IR160struct._IR_Para_Setup para = irbox.IRImageLibrary.IrParaSetupAll();
            IRMeterLibrary.IR160struct.IR_Header_t header = irbox.IRImageLibrary.IRHeader;
            string time = Common.GetTime(irbox.IRImageLibrary.FilePara.Save_Time);
            // The part before the first space is the date. If there is no second part, the time
            // shows "---".
            string[] parts = time.Split(' ');
            // The stored emissivity is divided by 100, so 95 shows as 0.95. An ambient or humidity
            // of 0 shows "-".
            string[,] rows =
            {
                { strFileName, path.Split('\\')[path.Split('\\').Length - 1], strEmis, String.Format("{0}", header.Emiss / 100.0f) },
                { strSaveDate, parts[0], strAmbient, header.Env == 0 ? "-" : Common.GetTemp((int)header.Env).ToString("0.0") + Common.TempUnit },
                { strSaveHour, parts.Length > 1 ? parts[1] : "---", strRefTemp, Common.GetTemp((int)header.Ref_Temp).ToString("0.0") + Common.TempUnit },
                { strMaxTemp, Common.GetTemp(irbox.IRImageLibrary.RectMaxTemp).ToString("0.0") + Common.TempUnit, strHum, header.Humid == 0 ? "-" : header.Humid + "%" },
                { strMinTemp, Common.GetTemp(irbox.IRImageLibrary.RectMinTemp).ToString("0.0") + Common.TempUnit, strDistance, Common.GetLength(para.Dist).ToString("0.0") + Common.LengthUnit }
            };
            // Four columns of 128.75 points. Columns 0 and 2 hold captions, columns 1 and 3 their
            // values.
            double w = ContentWidth / 4;
            for (int r = 0; r < rows.GetLength(0); r++)
            {
                for (int c = 0; c < 4; c++)
                    DrawCell(rows[r, c], Margin + c * w, w, RowHeight, c % 2 == 0);
                y += RowHeight;
            }
            y += 10;
        }

        private void DrawComment(string comment)
        {
            // The text area is 515 - 90 - 6 wide: the 90-point caption cell plus 3 points of
            // padding on each side.
            List<string> lines = Wrap(comment, font, ContentWidth - 96);
            // Grows with the wrapped lines, but is never shorter than one row.
            double h = Math.Max(RowHeight, lines.Count * font.GetHeight() + 6);
            DrawCell(strComment, Margin, 90, h, true);
            gfx.DrawRectangle(XPens.Gray, Margin + 90, y, ContentWidth - 90, h);
            double lineY = y + 3;
            foreach (string line in lines)
            {
                gfx.DrawString(line, font, XBrushes.Black, Margin + 93, lineY, XStringFormats.TopLeft);
                lineY += font.GetHeight();
            }
            y += h + 10;
        }

        /// <summary>
        /// The marks' table: points, lines, point-to-point and rectangles, each in Index order,
        /// with ExcelWriter's columns and values; it goes on over new pages when long.
        /// </summary>
        private void DrawTable()
        {
            // Marks are grouped by kind in the order P, L, D, R, each group sorted by Index. The
            // letter is shown before the Index in the first column.
            List<KeyValuePair<string, IRImageView.DrawIRObj.IRDrawBaseObj>> marks = new List<KeyValuePair<string, IRImageView.DrawIRObj.IRDrawBaseObj>>();
            marks.AddRange(irbox.ListPoint.OrderBy(o => o.Index).Select(o => new KeyValuePair<string, IRImageView.DrawIRObj.IRDrawBaseObj>("P", o)));
            marks.AddRange(irbox.ListLine.OrderBy(o => o.Index).Select(o => new KeyValuePair<string, IRImageView.DrawIRObj.IRDrawBaseObj>("L", o)));
            marks.AddRange(irbox.ListPointToPoint.OrderBy(o => o.Index).Select(o => new KeyValuePair<string, IRImageView.DrawIRObj.IRDrawBaseObj>("D", o)));
            marks.AddRange(irbox.ListRect.OrderBy(o => o.Index).Select(o => new KeyValuePair<string, IRImageView.DrawIRObj.IRDrawBaseObj>("R", o)));
            // With no marks, neither the header nor the gap is drawn.
            if (marks.Count == 0)
                return;
            // The widths add up to 515, the content width.
            double[] widths = { 45, 70, 70, 70, 50, 70, 60, 80 };
            // The header row is drawn once. Rows carried over to a new page follow without it.
            DrawRow(new[] { strNo, strMaxTemp, strMinTemp, strAvgTemp, strEmis, strRefTemp, strHum, strDistance }, widths, true);
            foreach (KeyValuePair<string, IRImageView.DrawIRObj.IRDrawBaseObj> mark in marks)
            {
                var t = mark.Value.Tempobj;
                DrawRow(new[]
                {
                    String.Format("{0} {1}", mark.Key, mark.Value.Index),
                    Common.GetTemp(t.MaxTemp).ToString("0.0") + Common.TempUnit,
                    Common.GetTemp(t.MinTemp).ToString("0.0") + Common.TempUnit,
                    Common.GetTemp(t.AvgTemp).ToString("0.0") + Common.TempUnit,
                    t.Eess.ToString("0.0#"),
                    Common.GetTemp(t.Reflec).ToString("0.0") + Common.TempUnit,
                    t.Humid == 0 ? "-" : t.Humid.ToString("F0") + "%",
                    Common.GetLength(t.Dist).ToString("0.0") + Common.LengthUnit
                }, widths, false);
            }
            y += 10;
        }

        private void DrawRow(string[] cells, double[] widths, bool caption)
        {
            // Starts a new page when the row would pass 802. For example, with y at 790, 790 + 18
            // = 808, so the row goes to y = 40 on the next page.
            if (y + RowHeight > PageHeight - Margin)
                NewPage();
            double x = Margin;
            for (int c = 0; c < cells.Length; c++)
            {
                DrawCell(cells[c], x, widths[c], RowHeight, caption);
                x += widths[c];
            }
            y += RowHeight;
        }
    }
}
