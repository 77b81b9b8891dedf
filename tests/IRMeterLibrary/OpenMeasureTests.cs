/*
 * Runs Irimage_data end to end on a frame that IrTestFile writes into a temporary directory for
 * each test. OpenImage loads the frame, renders IrImage through the palette chosen by Color and
 * raises its events; the tests then read back pixels, header fields and temperatures. The
 * measuring test expects temperature to rise linearly with pixel index, from MinTemp at (0,0) to
 * MaxTemp at the last pixel. The corner values, the midpoint and the inverse conversions all
 * depend on that ramp.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using IRMeterLibrary;
using Xunit;

namespace Tests.IRMeterLibrary
{
    public class OpenMeasureTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// directory, and Dispose removes it afterwards.
        /// </summary>
        readonly TempDir dir = new TempDir();
        public void Dispose() { dir.Dispose(); }

        [Fact]
        public void OpenRendersThroughPalette()
        {
            var f = new IrTestFile { Color = 2 };
            var img = new Irimage_data();
            var events = new List<string>();
            img.IrOpenEvent += (h, n) => events.Add("open");
            img.IrColorUpdata += (h, n, i, arr) => events.Add("color" + i);
            img.IrBimapUpdata += (h, n, b) => events.Add("bitmap");
            img.OpenImage(f.Write(dir.Path));

            Assert.NotEqual(0u, img.FileHandle);
            Assert.Equal(new Size(f.Width, f.Height), img.IrImage.Size);
            // Pins the order in which OpenImage raises its events: the bitmap update, then the
            // palette update carrying index 2, then the open event.
            Assert.Equal(new[] { "bitmap", "color2", "open" }, events);
            int[,] grey = Colordata.getColorData(2);
            // Pixel (0,0) holds the frame's lowest value and the last pixel its highest, so they
            // must show palette entries 0 and 255.
            Assert.Equal(Color.FromArgb(grey[0, 0], grey[0, 1], grey[0, 2]).ToArgb(), img.IrImage.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(grey[255, 0], grey[255, 1], grey[255, 2]).ToArgb(), img.IrImage.GetPixel(f.Width - 1, f.Height - 1).ToArgb());

            // Setting ColorType alone must re-render IrImage; nothing else is called before the
            // last pixel is checked against palette 0.
            img.ColorType = 0;
            int[,] iron = Colordata.getColorData(0);
            Assert.Equal(Color.FromArgb(iron[255, 0], iron[255, 1], iron[255, 2]).ToArgb(), img.IrImage.GetPixel(f.Width - 1, f.Height - 1).ToArgb());
            Assert.Equal(new Size(f.Width, f.Height), new Size(img.FilePara.IR_Width, img.FilePara.IR_Height));
            Assert.Equal("T160", img.byte2str(img.FilePara.Flag));
            Assert.Equal("SN0001", img.FilePara.Serial_Num);
        }

        [Fact]
        public void MeasuresPointsFrameAndPointSets()
        {
            var f = new IrTestFile();
            var img = new Irimage_data();
            img.OpenImage(f.Write(dir.Path));

            // emissivity 1 at no distance: the linear calibration between the frame's extremes
            Assert.Equal(f.MinTemp, img.getPointTemp(0, 0), 2);
            Assert.Equal(f.MaxTemp, img.getPointTemp(f.Width - 1, f.Height - 1), 2);
            Assert.Equal(f.MaxTemp, img.RectMaxTemp, 2);
            Assert.Equal(f.MinTemp, img.RectMinTemp, 2);
            Assert.Equal(new Point(f.Width - 1, f.Height - 1), img.RectMaxTempPoint);
            // The clamp of (99,99) to (7,5) below means an 8 by 6 frame, so mid = 3*8+4 = 28. With
            // 48 AD values, the expected temperature is MinTemp plus 28/47 of the range.
            int mid = (f.Height / 2) * f.Width + f.Width / 2;
            float midExpected = f.MinTemp + (f.MaxTemp - f.MinTemp) * mid / (f.AD.Length - 1f);
            Assert.Equal(midExpected, img.RectMidTemp, 2);

            // lower emissivity with a cold surround raises the object temperature (fourth-power law)
            int ad = img.PointToAD(3, 3);
            float apparent = img.getPointTemp(3, 3);
            // Inverts the fourth-power law on absolute temperatures: T^4 = (apparent^4 - 0.2 *
            // 273.15^4) / 0.8, for emissivity 0.8 and a surround at 0 °C.
            double expected = Math.Pow((Math.Pow(apparent + 273.15, 4) - 0.2 * Math.Pow(0 + 273.15, 4)) / 0.8, 0.25) - 273.15;
            Assert.Equal(expected, img.getSpotTemp_para(3, 3, 0.8f, 0, 0, 20, 0.5f, 0), 2);
            Assert.True(img.getSpotTemp_para(ad, 1, 100, 0, 10, 0.9f, 20) > apparent + 1, "cold humid air between hides some of the heat");

            var pts = new List<PointF> { new PointF(1, 0), new PointF(2, 0), new PointF(3, 0), new PointF(99, 99) };
            // The point list is measured as it stands: an off-frame point is clamped for its value
            // but is still reported by its own coordinates.
            var r = img.getRectTemp(pts, 1, 0, 0, 20, 0.5f, 20);
            Assert.Equal(f.MaxTemp, r.MaxTemp, 2);                        // (99,99) clamps to the last pixel
            Assert.Equal(img.getPointTemp(1, 0), r.MinTemp, 2);
            Assert.Equal(new PointF(99, 99), r.MaxTempPoint);
            // The average is the temperature of the integer mean of the four ADs, not the mean of
            // four temperatures; the division truncates.
            int avg = (img.PointToAD(1, 0) + img.PointToAD(2, 0) + img.PointToAD(3, 0) + img.PointToAD(7, 5)) / 4;
            Assert.Equal(img.getSpotTemp(avg), r.AvgTemp, 2);

            // temperature to AD is the inverse; to palette index through the header window
            Assert.Equal(img.PointToAD(2, 3), img.TempToAD(img.getPointTemp(2, 3)));
            Assert.Equal(0, img.TempToColorIndex(f.MinTemp - 5));
            Assert.Equal(255, img.TempToColorIndex(f.MaxTemp + 5));
            // The middle of the header window should land on index 127, with one step of rounding
            // allowed either way.
            Assert.InRange(img.TempToColorIndex((f.MinTemp + f.MaxTemp) / 2), 126, 128);
        }
    }
}
