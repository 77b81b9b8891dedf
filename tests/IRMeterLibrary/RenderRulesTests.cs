/*
 * Checks how Irimage_data re-renders and re-counts after a user level/span window, isotherm bands
 * and a second file. Every test opens an IrTestFile frame through Open and compares RGB values,
 * ignoring alpha, against palette entries or a band colour. Most tests use palette 2, so palette
 * index 0 and index 255 mark a value below and above the window. The cold, mid and hot pixels used
 * at (1,0), (3,3) and (6,5) sit at about 20.4, 31.5 and 39.6 degrees.
 */
using System;
using System.Drawing;
using System.Linq;
using IRMeterLibrary;
using Xunit;

namespace Tests.IRMeterLibrary
{
    public class RenderRulesTests : IDisposable
    {
        readonly TempDir dir = new TempDir();
        public void Dispose() { dir.Dispose(); }

        Irimage_data Open(IrTestFile f)
        {
            var img = new Irimage_data();
            img.OpenImage(f.Write(dir.Path));
            return img;
        }

        /// <summary>
        /// Masks off the alpha byte, so a pixel compares equal to its palette entry whatever its
        /// opacity.
        /// </summary>
        static int Rgb(Color c) { return c.ToArgb() & 0xFFFFFF; }
        static int Rgb(int[,] p, int i) { return Color.FromArgb(p[i, 0], p[i, 1], p[i, 2]).ToArgb() & 0xFFFFFF; }

        [Fact]
        public void LevelSpanWindowAndRestore()
        {
            var f = new IrTestFile { Color = 2 };
            var img = Open(f);
            int[,] grey = img.ColorArray;
            float lastMax = 0, lastMin = 0;
            img.IrLevelSpanEvent += (h, n, max, min) => { lastMax = max; lastMin = min; };

            // The first argument is the lower bound: it becomes UserLevel, and the AD distance to
            // the second becomes UserSpan.
            img.SetLevel_Span(25f, 35f);
            Assert.Equal(img.TempToAD(25f), img.UserLevel);
            Assert.Equal(img.TempToAD(35f) - img.TempToAD(25f), img.UserSpan);
            Assert.Equal(35f, lastMax);
            Assert.Equal(35f, img.LevelSpanMaxTemp);
            // a pixel at about 24 degrees is now below the window, one at about 36 above it
            Assert.Equal(Rgb(grey, 0), Rgb(img.IrImage.GetPixel(1, 1)));
            Assert.Equal(Rgb(grey, 255), Rgb(img.IrImage.GetPixel(7, 4)));

            // a bound of 0 restores the header window
            img.SetLevel_Span(0f, 35f);
            Assert.Equal(0, img.UserLevel);
            Assert.Equal(f.MaxTemp, lastMax, 2);
            Assert.Equal(f.MinTemp, lastMin, 2);
            // After the restore, pixel (1,1) at about 24 degrees falls inside the wider header
            // window and is no longer clipped to entry 0.
            Assert.NotEqual(Rgb(grey, 0), Rgb(img.IrImage.GetPixel(1, 1)));

            img.SetLevel_Span(25f, 35f);
            // DefaultLevel_Span clears the user window, so UserSpan returns to 0 and the minimum
            // comes back from the header.
            img.DefaultLevel_Span();
            Assert.Equal(0, img.UserSpan);
            Assert.Equal(f.MinTemp, img.LevelSpanMinTemp, 2);
        }

        /// <summary>
        /// UPON colours everything above t1 (hot 39.6 still counts, though t2 is 35). BETWEEN
        /// colours only what lies inside t1..t2. DOWN colours everything below t2, so cold 20.4
        /// counts although it is under t1.
        /// </summary>
        [Theory]
        [InlineData(EqualTempObj.EqualMode.UPON, 30f, 35f, false, true, true)]
        [InlineData(EqualTempObj.EqualMode.BETWEEN, 25f, 35f, false, true, false)]
        [InlineData(EqualTempObj.EqualMode.DOWN, 25f, 35f, true, true, false)]
        public void IsothermBandsColourTheirPixels(EqualTempObj.EqualMode mode, float t1, float t2, bool cold, bool mid, bool hot)
        {
            var img = Open(new IrTestFile { Color = 2 });
            var band = new EqualTempObj();
            EqualTempObj updated = null;
            img.IrEqualTempUpdata += (h, n, e) => updated = e;
            img.AddEqualTemp(band);
            Assert.Same(band, img.GetEqualTempObj(0));
            // Band lookup is by position in the order of adding; an index past the end yields null
            // rather than throwing.
            Assert.Null(img.GetEqualTempObj(1));
            img.UpataEqualTemp(0, true, t1, t2, Color.Lime, mode);
            Assert.Same(band, updated);

            // pixels at about 20.4 (cold), 31.5 (mid) and 39.6 (hot) degrees
            var at = new[] { new Point(1, 0), new Point(3, 3), new Point(6, 5) };
            var want = new[] { cold, mid, hot };
            for (int i = 0; i < 3; i++)
                Assert.True(want[i] == (Rgb(img.IrImage.GetPixel(at[i].X, at[i].Y)) == Rgb(Color.Lime)), mode + " at " + at[i]);

            // Passing false disables the band and re-renders, so the mid pixel loses the band
            // colour.
            img.UpataEqualTemp(0, false, t1, t2, Color.Lime, mode);
            Assert.NotEqual(Rgb(Color.Lime), Rgb(img.IrImage.GetPixel(3, 3)));
        }

        [Fact]
        public void TemperatureAndColourHistograms()
        {
            var f = new IrTestFile { Color = 2 };
            // Five pixels share AD 1205, so both histograms have a peak of exactly 5; AdTempList
            // is keyed by temperature formatted to one decimal.
            for (int i = 0; i < 5; i++) f.AD[10 + i] = 1205;
            var img = Open(f);

            Assert.Equal(f.AD.Length, img.AdTempList.Values.Sum());
            Assert.Equal(5, img.MaxTempCount);
            Assert.Equal(5, img.AdTempList[img.getSpotTemp(1205).ToString("F1")]);
            Assert.Equal(f.AD.Length, img.ColorStatistics.Sum());
            Assert.Equal(5, img.ColorStatisticsMaxNumber);

            // a new window recounts colours, not temperatures
            img.SetLevel_Span(35f, 39f);
            Assert.Equal(f.AD.Length, img.ColorStatistics.Sum());
            Assert.Equal(f.AD.Length, img.AdTempList.Values.Sum());

            // another file on the same object counts its own peak: every AD differs there
            img.OpenImage(new IrTestFile().Write(dir.Path, "distinct.hir"));
            Assert.Equal(f.AD.Length, img.AdTempList.Values.Sum());
            Assert.Equal(1, img.MaxTempCount);
        }
    }
}
