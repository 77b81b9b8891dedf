/*
 * Opens one file with Irimage_data and prints its header and its highest, lowest and centre
 * temperatures. It measures the middle half of the frame with the file's own measuring parameters.
 * It renders a palette image with an isotherm band and a level window to PNG. It then writes a
 * copy carrying a point mark and a rectangle mark, reopens that copy and prints the marks read
 * back. The calls run in this order because the marks use the earlier measurements and the copy is
 * read only after the first image is closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using IRMeterLibrary;
using IRMeterLibrary.IRObject;

namespace IRMeterExample
{
    /// <summary>
    /// Opens a thermal image file, prints what it holds and measures it, renders it to PNG, and
    /// saves a copy with a point and a rectangle mark, which it reads back.
    /// Usage: IRMeterExample.exe FILE.hir
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: IRMeterExample.exe FILE.hir");
                // The exit code is 2 for wrong usage and 1 for any failure.
                return 2;
            }
            var img = new Irimage_data();
            try
            {
                img.OpenImage(args[0]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot read " + args[0] + ": " + ex.Message);
                return 1;
            }
            // A file can open without throwing and still give a zero handle; the program then
            // stops because there are no temperatures to read.
            if (img.FileHandle == 0)
            {
                Console.WriteLine("Cannot read the temperatures of " + args[0]);
                return 1;
            }
            var head = img.FilePara;
            int w = head.IR_Width, h = head.IR_Height;
            Console.WriteLine("Model:      " + img.byte2str(head.Flag));
            // The serial field is padded with NUL characters, which are turned into spaces and
            // trimmed off.
            Console.WriteLine("Serial:     " + head.Serial_Num.Replace('\0', ' ').Trim());
            Console.WriteLine("Size:       " + w + " x " + h);
            DateTime time;
            // A time that does not fit yyyyMMddHHmmss is printed as stored.
            Console.WriteLine("Saved:      " + (DateTime.TryParseExact(head.Save_Time, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? time.ToString("yyyy-MM-dd HH:mm:ss") : head.Save_Time));
            Console.WriteLine("Highest:    " + IR_Tools.TempToString(img.RectMaxTemp, 0) + " at " + img.RectMaxTempPoint);
            Console.WriteLine("Lowest:     " + IR_Tools.TempToString(img.RectMinTemp, 0) + " at " + img.RectMinTempPoint);
            Console.WriteLine("Centre:     " + IR_Tools.TempToString(img.RectMidTemp, 0));

            // the middle half of the frame as a rectangle
            var para = img.IrParaSetupAll();
            var rect = new List<PointF>();
            // This covers the middle half on each axis: for a 320 x 240 image, x runs over 80..239
            // and y over 60..179, giving 19200 points.
            for (int y = h / 4; y < h * 3 / 4; y++)
                for (int x = w / 4; x < w * 3 / 4; x++)
                    rect.Add(new PointF(x, y));
            var r = img.getRectTemp(rect, para.Emiss, para.Dist, para.Offset, para.Env, para.Humid, para.Reflec);
            Console.WriteLine("Rectangle:  max " + IR_Tools.TempToString(r.MaxTemp, 0) + ", min " + IR_Tools.TempToString(r.MinTemp, 0) + ", avg " + IR_Tools.TempToString(r.AvgTemp, 0));

            // palette, an isotherm band over the hottest quarter and a window over the measured range
            float min = img.RectMinTemp, max = img.RectMaxTemp;
            img.ColorType = 1;
            img.AddEqualTemp(new EqualTempObj());
            // Isotherm 0, added just above, covers the top quarter of the measured range: with a
            // minimum of 20 and a maximum of 60 it marks 50 to 60.
            img.UpataEqualTemp(0, true, max - (max - min) / 4, max, Color.Lime, EqualTempObj.EqualMode.Above);
            // The window starts a tenth above the minimum, so in the same example it runs from 24
            // to 60.
            img.SetLevel_Span(min + (max - min) / 10, max);
            string dir = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            string name = Path.GetFileNameWithoutExtension(args[0]);
            string png = Path.Combine(dir, name + "_ir.png");
            img.IrImage.Save(png, ImageFormat.Png);
            Console.WriteLine("Rendered:   " + png);

            // a copy with a point mark at the hottest pixel and the rectangle above
            var point = new IR_Point_Struct { ID = 1, ShowPoint = 1, PointX = img.RectMaxTempPoint.X / (float)w, PointY = img.RectMaxTempPoint.Y / (float)h, Temp = max };
            // The 0.25..0.75 bounds match the pixel loop above, and the mark keeps that loop's
            // measured temperatures.
            var box = new IR_Rect_Struct { ID = 2, Left = 0.25f, Top = 0.25f, Right = 0.75f, Bottom = 0.75f, ShowMax = 1, ShowMin = 1, ShowAvg = 1, MaxTemp = r.MaxTemp, MinTemp = r.MinTemp, AvgTemp = r.AvgTemp };
            // The null arguments are the mark kinds this copy does not carry.
            byte[] marks = IR_UserData_tools.UserObjToBytes(new List<IR_Point_Struct> { point }, null, new List<IR_Rect_Struct> { box }, null, new IR_UserBasic_Struct { UserColor = 1, MaxTemp = max, MinTemp = min });
            string copy = Path.Combine(dir, name + "_marked.hir");
            // A return value of 0 is treated as a failed save.
            if (img.SaveAs(copy, null, marks, 0) == 0)
            {
                Console.WriteLine("Cannot save " + copy);
                return 1;
            }
            // The first image is closed before the copy is opened and read.
            img.CloseImage();
            Console.WriteLine("Saved copy: " + copy);

            var again = new Irimage_data();
            again.OpenImage(copy);
            var read = IR_UserData_tools.BytesToUserObj(again.UserBytes);
            // A null result means the copy carries no readable mark data.
            if (read == null)
            {
                Console.WriteLine("No marks in the copy");
                return 1;
            }
            foreach (var p in read.PointListData)
                Console.WriteLine("Point " + p.ID + ":    (" + p.PointX.ToString("F2") + ", " + p.PointY.ToString("F2") + ") " + IR_Tools.TempToString(p.Temp, 0)
                    + ", now " + IR_Tools.TempToString(again.getPointTemp((int)(p.PointX * w), (int)(p.PointY * h)), 0));
            foreach (var b in read.RectListData)
                Console.WriteLine("Rect " + b.ID + ":     (" + b.Left.ToString("F2") + ", " + b.Top.ToString("F2") + ")-(" + b.Right.ToString("F2") + ", " + b.Bottom.ToString("F2") + ") max "
                    + IR_Tools.TempToString(b.MaxTemp, 0) + ", min " + IR_Tools.TempToString(b.MinTemp, 0) + ", avg " + IR_Tools.TempToString(b.AvgTemp, 0));
            again.CloseImage();
            return 0;
        }
    }
}
