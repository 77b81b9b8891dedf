/*
 * Tests the library's file reader and writer directly, without the picture box. It covers opening
 * files built by IrTestFile, reading measurement parameters and attached sections, saving with
 * marks, closing, mark serialisation, temperature unit strings and header rules. Each test writes
 * into its own TempDir through Open, which does not check OpenImage's result, so a failed open
 * only shows up in later assertions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using IRMeterLibrary;
using IRMeterLibrary.IRObject;
using Xunit;

namespace Tests.IRMeterLibrary
{
    public class FileJobsTests : IDisposable
    {
        readonly TempDir dir = new TempDir();
        public void Dispose() { dir.Dispose(); }

        /// <summary>
        /// The name argument lets one test keep several files in the same directory.
        /// </summary>
        Irimage_data Open(IrTestFile f, string name = "test.hir")
        {
            var img = new Irimage_data();
            img.OpenImage(f.Write(dir.Path, name));
            return img;
        }

        static byte[] Marks()
        {
            // Coordinates are fractions of the frame (0 to 1), not pixels.
            var points = new List<IR_Point_Struct> { new IR_Point_Struct { ID = 1, PointX = 0.25f, PointY = 0.5f, Temp = 31.5f } };
            var rects = new List<IR_Rect_Struct> { new IR_Rect_Struct { ID = 2, Left = 0.1f, Top = 0.2f, Right = 0.6f, Bottom = 0.9f, MaxTemp = 38f } };
            var lines = new List<IR_Line_Struct> { new IR_Line_Struct { ID = 3, EndPointX = 1f }, new IR_Line_Struct { ID = 4, EndPointY = 1f } };
            // The point-to-point list is passed as null, and MarksToBytesAndBack shows it reads
            // back as an empty list.
            return IR_UserData_tools.UserObjToBytes(points, lines, rects, null, new IR_UserBasic_Struct { UserColor = 2, MaxTemp = 40f });
        }

        [Fact]
        public void MeasurementParametersReadAndChange()
        {
            var f = new IrTestFile { Emiss = 95, Env = 23.5f, Humid = 60, RefTemp = 21f, Distance = 3f, Offset = 0.5f };
            var img = Open(f);
            // The stored integers are converted to fractions: Emiss 95 becomes 0.95 and Humid 60
            // becomes 0.6.
            var p = img.IrParaSetupAll();
            Assert.Equal(0.95f, p.Emiss, 4);
            Assert.Equal(0.6f, p.Humid, 4);
            Assert.Equal(new[] { 23.5f, 21f, 3f, 0.5f }, new[] { p.Env, p.Reflec, p.Dist, p.Offset });

            float before = img.getPointTemp(3, 3), maxBefore = img.RectMaxTemp;
            // Raising the offset by 5 must shift both a point temperature and the rectangle
            // maximum by exactly 5. laserConst must survive the round trip unchanged.
            p.Offset += 5;
            p.laserConst = 7;
            img.SetIrParaSetupAll(p);
            Assert.Equal(before + 5, img.getPointTemp(3, 3), 2);
            Assert.Equal(maxBefore + 5, img.RectMaxTemp, 2);
            var back = img.IrParaSetupAll();
            Assert.Equal(p.Offset, back.Offset);
            Assert.Equal(7, back.laserConst);
            Assert.Equal(p.Reflec, back.Reflec);
        }

        [Fact]
        public void AttachedSectionsAreRead()
        {
            var jpeg = new MemoryStream();
            using (var bmp = new Bitmap(5, 3)) bmp.Save(jpeg, ImageFormat.Jpeg);
            // The section types are 1 for audio, 3 for the user string, 4 for the visible JPEG, 6
            // for user bytes and 7 for multimeter data. The test expects the '?' byte to be
            // dropped from the user string.
            var f = new IrTestFile().Add(1, new byte[] { 1, 2, 3 }).Add(3, Encoding.ASCII.GetBytes("note?s"))
                .Add(4, jpeg.ToArray()).Add(6, new byte[] { 9, 8 }).Add(7, new byte[] { 7 });
            var img = Open(f);
            Assert.Equal(new byte[] { 1, 2, 3 }, img.AudioFile);
            Assert.Equal("notes", img.getUserStr);
            Assert.Equal(new Size(5, 3), img.VisibleImage.Size);
            Assert.Equal(new byte[] { 9, 8 }, img.UserBytes);
            Assert.Equal(new byte[] { 7 }, img.getMultimeterData());

            // YUV 4:2:0 at Image_Width x Image_Height: Y plane then interleaved U/V per 2x2 block
            var yuv = new byte[] { 235, 235, 16, 16, 235, 235, 16, 16, 128, 128, 128, 128 };
            img = Open(new IrTestFile { ImageWidth = 4, ImageHeight = 2 }.Add(9, yuv), "yuv.hir");
            Assert.Equal(new Size(4, 2), img.VisibleImage.Size);
            Assert.Equal(Color.White.ToArgb(), img.VisibleImage.GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), img.VisibleImage.GetPixel(2, 1).ToArgb());
        }

        [Fact]
        public void SaveAsWritesMarksParametersAndCopy()
        {
            var f = new IrTestFile().Add(3, Encoding.ASCII.GetBytes("keep")).Add(6, new byte[] { 1 });
            var img = Open(f);
            var p = img.IrParaSetupAll();
            p.Emiss = 0.9f;
            p.Reflec = 15f;
            img.SetIrParaSetupAll(p);
            float t = img.getPointTemp(4, 4);
            string saved = Path.Combine(dir.Path, "saved.hir");
            // Even though IrTestFile writes no JPEG prefix, the saved file begins with the JPEG
            // start marker, and an identical .jpg copy is written next to it.
            Assert.NotEqual(0, img.SaveAs(saved, null, Marks(), 0));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(saved).Take(2));
            Assert.Equal(File.ReadAllBytes(saved), File.ReadAllBytes(Path.Combine(dir.Path, "saved.jpg")));

            var again = new Irimage_data();
            again.OpenImage(saved);
            // An emissivity of 0.9 is stored in the header as 90.
            Assert.Equal(90, again.IRHeader.Emiss);
            Assert.Equal(15f, again.IrParaSetupAll().Reflec);
            // The saved parameters must reproduce the same point temperature after reopening.
            Assert.Equal(t, again.getPointTemp(4, 4), 2);
            Assert.Equal("keep", again.getUserStr);
            var marks = IR_UserData_tools.BytesToUserObj(again.UserBytes);
            Assert.Equal(31.5f, marks.PointListData[0].Temp);
            Assert.Equal(0.6f, marks.RectListData[0].Right);
            Assert.Equal(new ushort[] { 3, 4 }, marks.LineListData.ConvertAll(l => l.ID));
            Assert.Equal(2, marks.IRBaseData.UserColor);

            // a name without an extension is saved as it is, with no companion copy
            string plain = Path.Combine(dir.Path, "plain");
            Assert.NotEqual(0, img.SaveAs(plain, null, null, 0));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(plain).Take(2));
        }

        [Fact]
        public void CloseImageReleasesTheFile()
        {
            var img = Open(new IrTestFile());
            // A successful close returns 0 and releases the image, AD data, palette and handle.
            Assert.Equal(0, img.CloseImage());
            Assert.Null(img.IrImage);
            Assert.Empty(img.AdList);
            Assert.Null(img.ColorArray);
            Assert.Equal(0u, img.FileHandle);

            // a new window renders through palette 0; a second close leaves another image's handle alone
            img.SetLevel_Span(35f, 39f);
            Assert.NotNull(img.IrImage);
            Assert.Equal(0, img.ColorType);
            var other = Open(new IrTestFile(), "other.hir");
            float t = other.getPointTemp(3, 3);
            // The second close returns -1 and does not touch the other open image.
            Assert.Equal(-1, img.CloseImage());
            Assert.Equal(t, other.getPointTemp(3, 3));
        }

        [Fact]
        public void MarksToBytesAndBack()
        {
            byte[] bytes = Marks();
            var back = IR_UserData_tools.BytesToUserObj(bytes);
            Assert.Equal(3, back.IRBaseData.Count);
            Assert.Single(back.PointListData);
            Assert.Equal(0.25f, back.PointListData[0].PointX);
            Assert.Equal(2, back.RectListData[0].ID);
            Assert.Equal(2, back.LineListData.Count);
            Assert.Empty(back.PointToPointListData);
            // Serialising the parsed object again must give the exact same bytes.
            Assert.Equal(bytes, IR_UserData_tools.UserObjToBytes(back));

            // truncated blocks give null, as does anything of 4 bytes or fewer
            Assert.Null(IR_UserData_tools.BytesToUserObj(bytes.Take(bytes.Length - 1).ToArray()));
            // Twenty bytes cut the data in the middle of a block.
            Assert.Null(IR_UserData_tools.BytesToUserObj(bytes.Take(20).ToArray()));
            Assert.Null(IR_UserData_tools.BytesToUserObj(new byte[4]));
        }

        [Fact]
        public void TemperatureUnits()
        {
            // Unit codes are 0 for Celsius, 1 for Fahrenheit and 2 for Kelvin, each shown with one
            // decimal. For example, 0 degrees becomes 273.2K (273.15 rounded).
            Assert.Equal("212.0°F", IR_Tools.TempToString(100f, 1));
            Assert.Equal("273.2K", IR_Tools.TempToString(0f, 2));
            Assert.Equal("-5.5°C", IR_Tools.TempToString(-5.5f, 0));
            Assert.Equal(37f, IR_Tools.FahrenheitToCentigrade(IR_Tools.CentigradeToFahrenheit(37f)), 3);
            Assert.Equal(-40f, IR_Tools.KelvinToCentigrade(IR_Tools.CentigradeToKelvin(-40f)), 3);
        }

        [Fact]
        public void HeaderRulesAndDirectoryWalk()
        {
            // entries claimed past the end stop the walk; the ones before are read
            var img = Open(new IrTestFile { ExtraTypeNum = 3 }.Add(3, Encoding.ASCII.GetBytes("ok")));
            Assert.Equal("ok", img.getUserStr);
            Assert.NotEqual(0u, img.FileHandle);
            Assert.Equal(20f, img.getPointTemp(0, 0), 2);

            // old files without fusion zoom: known sensor sizes get substitutes, others stay invalid
            var big = new IrTestFile { Width = 160, Height = 120, MixIRZoom = 0, MixVisibleZoom = ushort.MaxValue };
            big.AD = new ushort[160 * 120];
            // The AD values repeat from 1000 to 1299 across the 160 x 120 frame.
            for (int i = 0; i < big.AD.Length; i++) big.AD[i] = (ushort)(1000 + i % 300);
            img = Open(big, "old.hir");
            // A zero fusion zoom on this sensor size is replaced with 400 and 146, and the image
            // counts as mergeable.
            Assert.Equal(400, img.FilePara.Mix_IR_Zoom);
            Assert.Equal(146, img.FilePara.Mix_Visible_Zoom);
            Assert.True(img.isMerge);
            // The default 8 x 6 frame is not a known size, so a zero zoom stays 0 and the image is
            // not mergeable.
            img = Open(new IrTestFile { MixIRZoom = 0 }, "odd.hir");
            Assert.Equal(0, img.FilePara.Mix_IR_Zoom);
            Assert.False(img.isMerge);

            // measuring range from Temp_Range, the automatic one by model
            Assert.Equal(new[] { -20, 150 }, new[] { img.MinRange, img.MaxRange });
            // TempRange 1 gives a maximum of 800 for model TH9 and 400 for the default model T160.
            Assert.Equal(800, Open(new IrTestFile { TempRange = 1, Model = "TH9" }, "h.hir").MaxRange);
            Assert.Equal(400, Open(new IrTestFile { TempRange = 1 }, "a.hir").MaxRange);
        }
    }
}
