using System.Collections.Generic;

namespace ThermviewPro
{
    /// <summary>
    /// The report cover as the exporters see it: ImageObj and TextBoxObj taken from the cover's
    /// designer, positions and sizes in cover units (the 595 x 842 page).
    /// </summary>
    public class PDFCover
    {
        public List<object> ObjCollect = new List<object>();
    }

    public class ImageObj
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
        public System.Drawing.Bitmap Image;
    }

    public class TextBoxObj
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
        public string Text;
        public double FontSize;
        public string FontName;
        /// <summary>WPF VerticalAlignment as int: 0 top, 1 center, 2 bottom, 3 stretch</summary>
        public int VerticalAlignment;
        /// <summary>WPF HorizontalAlignment as int: 0 left, 1 center, 2 right, 3 stretch</summary>
        public int HorizontalAlignment;
        public bool IsBold;
        public bool IsItalic;
        public bool IsUnderLine;
    }
}
