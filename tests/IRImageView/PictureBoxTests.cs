/*
 * Drives the picture box through a subclass that sends it synthetic mouse and key events at
 * image-pixel centres, and checks what the box renders and how it draws, selects, moves, deletes,
 * filters, saves and remeasures marks. Each test writes a small thermal file with IrTestFile into
 * its own TempDir and opens it in a fresh Box. Temperatures the box reports are compared against
 * the library's own getRectTemp on the same pixels and parameters, through LibTemps. To draw a
 * mark, a test sets DrawMode and then calls Drag. To select or move existing marks, it sets
 * DrawMode to NONE first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IRImageView;
using IRImageView.DrawIRObj;
using IRMeterLibrary;
using IRMeterLibrary.IRObject;
using Tests.IRMeterLibrary;
using Xunit;

namespace Tests.IRImageView
{
    /// <summary>
    /// The box with mouse and key events sent to it. It is 640 x 480, so the 8 x 6 test frame
    /// (drawn 80 times larger) fills it and image pixel x has its centre at 80x + 40.
    /// </summary>
    class Box : IRPictureBoxLibrary
    {
        public Box() { Width = 640; Height = 480; }
        /// <summary>
        /// Every synthetic event is a single left-button press with no wheel delta, at the given
        /// box coordinates.
        /// </summary>
        static MouseEventArgs At(Point p) { return new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0); }
        /// <summary>
        /// For example, Px(2, 1) gives (200, 120), the centre of image pixel (2, 1), so the mapping
        /// back to image pixels has no cell border to round across.
        /// </summary>
        public static Point Px(int x, int y) { return new Point(x * 80 + 40, y * 80 + 40); }
        /// <summary>
        /// The protected handlers are called directly, so no window, message loop or real mouse is
        /// needed.
        /// </summary>
        public void Down(Point p) { OnMouseDown(At(p)); }
        public void Up(Point p) { OnMouseUp(At(p)); }
        /// <summary>
        /// A drag is one down, one move and one up. When the start and end are equal it acts as a
        /// click on one pixel, which is how the tests place points and select marks.
        /// </summary>
        public void Drag(int x0, int y0, int x1, int y1)
        {
            OnMouseDown(At(Px(x0, y0)));
            OnMouseMove(At(Px(x1, y1)));
            OnMouseUp(At(Px(x1, y1)));
        }
        /// <summary>
        /// Only KeyDown is raised, and no KeyUp follows it.
        /// </summary>
        public void Press(Keys k) { OnKeyDown(new KeyEventArgs(k)); }
        /// <summary>
        /// IsInputKey is protected, so this wrapper lets a test check whether the box keeps a key
        /// for itself instead of leaving it to dialog navigation.
        /// </summary>
        public bool IsInput(Keys k) { return IsInputKey(k); }
    }

    public class PictureBoxTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory, and
        /// Dispose removes it afterwards.
        /// </summary>
        readonly TempDir dir = new TempDir();
        public void Dispose() { dir.Dispose(); }

        static IrTestFile Frame()
        {
            // The stored integers are read back as fractions: Emiss 95 becomes emissivity 0.95 and
            // Humid 60 becomes 0.6, as the assertions in DrawEachKindOfMarkMeasuresLikeTheLibrary
            // and FileJobsTests show.
            return new IrTestFile { Emiss = 95, Env = 23.5f, Humid = 60, RefTemp = 21, Distance = 3, Offset = 0.5f };
        }

        /// <summary>
        /// Encodes a solid-colour PNG of w x h pixels, used as the visible-picture section (type 4)
        /// of a test file.
        /// </summary>
        static byte[] Png(Color c, int w, int h)
        {
            var ms = new MemoryStream();
            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(c);
                bmp.Save(ms, ImageFormat.Png);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Reads the arguments as x, y pairs, so Pixels(0, 0, 5, 3) gives [(0, 0), (5, 3)]. An odd
        /// number of arguments throws on the last index.
        /// </summary>
        static List<PointF> Pixels(params int[] xy)
        {
            var list = new List<PointF>();
            for (int i = 0; i < xy.Length; i += 2) list.Add(new PointF(xy[i], xy[i + 1]));
            return list;
        }

        /// <summary>The library's own max, min and average on the pixels, with parameters p.</summary>
        static float[] LibTemps(Irimage_data lib, List<PointF> pixels, IR160struct._IR_Para_Setup p)
        {
            // The parameter fields are passed in the argument order getRectTemp takes, so the
            // result is the reference the box's marks must match.
            IrRectDataObj r = lib.getRectTemp(pixels, p.Emiss, p.Dist, p.Offset, p.Env, p.Humid, p.Reflec);
            return new[] { r.MaxTemp, r.MinTemp, r.AvgTemp };
        }

        static void AssertTemps(float[] expected, IRDrawBaseObj obj)
        {
            // Three decimal places allow for small float differences between the box's path and
            // the library's.
            Assert.Equal(expected[0], obj.Tempobj.MaxTemp, 3);
            Assert.Equal(expected[1], obj.Tempobj.MinTemp, 3);
            Assert.Equal(expected[2], obj.Tempobj.AvgTemp, 3);
        }

        static void AssertNear(Color expected, Color actual)
        {
            // Each channel may differ by up to 3, which absorbs rounding from scaling, JPEG
            // decoding and blending.
            Assert.True(Math.Abs(expected.R - actual.R) <= 3 && Math.Abs(expected.G - actual.G) <= 3 && Math.Abs(expected.B - actual.B) <= 3,
                expected + " != " + actual);
        }

        static Color Blend(Color a, Color b)
        {
            // Averages each channel with integer division, which models 50% transparency. For
            // example, (0, 255, 0) with (100, 50, 200) gives (50, 152, 100).
            return Color.FromArgb((a.R + b.R) / 2, (a.G + b.G) / 2, (a.B + b.B) / 2);
        }

        [Fact]
        public void OpenShowsEachImageShowType()
        {
            // The file has a 640 x 480 lime visible picture in section 4, and fusion zoom values
            // that show types 2 and 3 use for their layout.
            var f = new IrTestFile { MixIRZoom = 8000, MixVisibleZoom = 150 }.Add(4, Png(Color.Lime, 640, 480));
            var box = new Box();
            Assert.True(box.OpenImage(f.Write(dir.Path)));
            // The raw 8 x 6 IR bitmap is kept so each expected colour can be sampled per image
            // pixel.
            Bitmap ir = box.IRImageLibrary.IrImage;

            // 0: the IR frame
            var shown = (Bitmap)box.Image;
            Assert.Same(shown, box.GetIRDrawImage());
            Assert.Equal(new Size(640, 480), shown.Size);
            // Image pixel (7, 5) appears at box point (600, 440), so the last pixel fills the
            // bottom-right cell with no offset.
            Assert.Equal(ir.GetPixel(7, 5).ToArgb(), shown.GetPixel(7 * 80 + 40, 5 * 80 + 40).ToArgb());
            Assert.Equal(ir.GetPixel(0, 0).ToArgb(), shown.GetPixel(40, 40).ToArgb());

            // 1: the visible picture
            box.ImageShowType = 1;
            Assert.Equal(new Size(640, 480), box.Image.Size);
            // In show type 1 the box shows only the visible picture, so even the top-right corner
            // is lime.
            AssertNear(Color.Lime, ((Bitmap)box.Image).GetPixel(600, 40));
            Assert.Same(box.IRImageLibrary.VisibleImage, box.VisibleImage);

            // 3: the IR frame (8 x 80 wide) half transparent over the visible picture enlarged 1.5 times
            box.ImageShowType = 3;
            box.IrTransparency = 50;
            Assert.Equal(new Size(640, 480), box.Image.Size);
            // With transparency at 50, the shown colour is the average of the IR pixel and lime.
            AssertNear(Blend(ir.GetPixel(4, 3), Color.Lime), ((Bitmap)box.Image).GetPixel(4 * 80 + 40, 3 * 80 + 40));
            // Before any offset, x = 10 on row 280 is covered by the IR frame and so is not pure
            // lime.
            Assert.NotEqual(Color.Lime.ToArgb(), ((Bitmap)box.Image).GetPixel(10, 280).ToArgb());
            // Shifting the IR layer 20 px right uncovers x = 10, and x = 60 now lands on the
            // centre of IR column 0 (60 - 20 = 40).
            box.IRUserOffsetX = 20;
            AssertNear(Color.Lime, ((Bitmap)box.Image).GetPixel(10, 280));
            AssertNear(Blend(ir.GetPixel(0, 3), Color.Lime), ((Bitmap)box.Image).GetPixel(60, 280));

            // 2: the whole visible picture with the IR frame in its middle
            box.IRUserOffsetX = 0;
            box.ImageShowType = 2;
            // The picture-in-picture image is the visible picture enlarged 1.5 times: 640 x 480
            // becomes 960 x 720.
            Assert.Equal(new Size(960, 720), box.Image.Size);
            AssertNear(Color.Lime, ((Bitmap)box.Image).GetPixel(40, 40));
            // The 640 x 480 IR frame is centred at offset (160, 120), so image pixel (0, 0) is
            // drawn at (200, 160).
            AssertNear(Blend(ir.GetPixel(0, 0), Color.Lime), ((Bitmap)box.Image).GetPixel(160 + 40, 120 + 40));
        }

        [Fact]
        public void DrawEachKindOfMarkMeasuresLikeTheLibrary()
        {
            var box = new Box();
            Assert.True(box.OpenImage(Frame().Write(dir.Path)));
            IrImageLibrary lib = box.IRImageLibrary;
            var p = lib.IrParaSetupAll();
            var over = new List<IRDrawBaseObj>();
            // This collects each finished mark in order, so the test can check that the event
            // fires once per mark.
            box.ondrawOverObj += (s, o) => over.Add(o);

            box.DrawMode = IRObjType.PointObj;
            // A point needs only a click.
            box.Drag(2, 1, 2, 1);
            box.DrawMode = IRObjType.LineObj;
            // The line from (0, 0) to (5, 3) is expected to cover one pixel per column, as listed
            // in expect.
            box.Drag(0, 0, 5, 3);
            box.DrawMode = IRObjType.RectObj;
            // The rectangle is dragged from bottom-right to top-left, yet the expected pixels run
            // row by row from (3, 2) to (6, 4): 4 x 3 = 12 pixels.
            box.Drag(6, 4, 3, 2);
            box.DrawMode = IRObjType.PointToPointObj;
            // A point-to-point mark keeps only its two end pixels.
            box.Drag(1, 5, 7, 0);

            var expect = new[]
            {
                Pixels(2, 1),
                Pixels(0, 0, 1, 1, 2, 1, 3, 2, 4, 2, 5, 3),
                Pixels(3, 2, 4, 2, 5, 2, 6, 2, 3, 3, 4, 3, 5, 3, 6, 3, 3, 4, 4, 4, 5, 4, 6, 4),
                Pixels(1, 5, 7, 0),
            };
            // Single() also checks that each kind's list holds exactly one mark.
            var marks = new IRDrawBaseObj[] { box.ListPoint.Single(), box.ListLine.Single(), box.ListRect.Single(), box.ListPointToPoint.Single() };
            Assert.Equal(marks, over.ToArray());
            // The most recently finished mark becomes the selected one.
            Assert.Same(marks[3], box.ClickObj);
            Assert.Equal(4, marks.Select(m => m.Key).Distinct().Count());
            for (int i = 0; i < 4; i++)
            {
                // Indexes are counted per kind, so each kind's first mark is 1.
                Assert.Equal(1, marks[i].Index);
                Assert.Equal(expect[i], marks[i].getAllPoint());
                AssertTemps(LibTemps(lib, expect[i], p), marks[i]);
                IrRectDataObj t = marks[i].Tempobj;
                // Humidity is stored as a percentage in Tempobj (0.6 becomes 60), while the other
                // five parameters are copied unchanged.
                Assert.Equal(new[] { p.Emiss, p.Dist, p.Offset, p.Env, p.Humid * 100, p.Reflec }, new[] { t.Eess, t.Dist, t.Offset, t.Env, t.Humid, t.Reflec });
            }
            Assert.Equal(0.95f, marks[0].Tempobj.Eess, 4);
            Assert.Equal(60f, marks[0].Tempobj.Humid, 3);
        }

        [Fact]
        public void SelectMoveAndDeleteWithMouseAndKeys()
        {
            var box = new Box();
            box.OpenImage(Frame().Write(dir.Path));
            var p = box.IRImageLibrary.IrParaSetupAll();
            var events = new List<string>();
            box.onDrawClickObj += (s, o) => events.Add("click " + o.Type);
            box.onDrawMoveObj += (s, o) => events.Add("move " + o.Type);
            box.onDrawDeleteObj += (s, o) => events.Add("delete " + o.Type);
            box.DrawMode = IRObjType.PointObj;
            box.Drag(1, 1, 1, 1);
            box.DrawMode = IRObjType.RectObj;
            box.Drag(5, 3, 7, 5);
            IRPointObj point = box.ListPoint[0];
            IRRectObj rect = box.ListRect[0];
            box.DrawMode = IRObjType.NONE;

            // A click on pixel (3, 0), where no mark lies, leaves nothing selected.
            box.Down(Box.Px(3, 0));
            Assert.Null(box.ClickObj);
            // Dragging from the point's own pixel selects it and moves it in one gesture. The
            // events arrive in the order click, then move.
            box.Drag(1, 1, 2, 2);
            Assert.Same(point, box.ClickObj);
            Assert.Equal(Pixels(2, 2), point.getAllPoint());
            AssertTemps(LibTemps(box.IRImageLibrary, Pixels(2, 2), p), point);
            Assert.Equal(new[] { "click PointObj", "move PointObj" }, events);

            // This moves the selection by (dx, dy) in image pixels, here one row down, and
            // measures it again.
            box.updataSelectObjPos(0, 1);
            Assert.Equal(Pixels(2, 3), point.getAllPoint());
            AssertTemps(LibTemps(box.IRImageLibrary, Pixels(2, 3), p), point);

            // Pixel (6, 4) lies inside the rectangle spanning (5, 3) to (7, 5), so clicking there
            // selects the rectangle.
            box.Drag(6, 4, 6, 4);
            Assert.Same(rect, box.ClickObj);
            // Delete removes only the selected mark, clears the selection and raises the delete
            // event. The point stays.
            box.Press(Keys.Delete);
            Assert.Empty(box.ListRect);
            Assert.Null(box.ClickObj);
            Assert.Equal("delete RectObj", events.Last());
            Assert.Single(box.ListPoint);
        }

        [Fact]
        public void ArrowKeyIsTheBoxsOwnAndMovesTheSelectedMarkOnePixel()
        {
            var box = new Box();
            box.OpenImage(Frame().Write(dir.Path));
            var p = box.IRImageLibrary.IrParaSetupAll();
            var moved = new List<IRDrawBaseObj>();
            box.onDrawMoveObj += (s, o) => moved.Add(o);
            box.DrawMode = IRObjType.PointObj;
            box.Drag(3, 2, 3, 2);
            IRPointObj point = box.ListPoint[0];
            box.DrawMode = IRObjType.NONE;
            // With DrawMode NONE, a click on the point selects it instead of drawing a second one.
            box.Drag(3, 2, 3, 2);
            Assert.Same(point, box.ClickObj);

            // Right is reported as an input key, so the box receives it instead of focus moving to
            // another control.
            Assert.True(box.IsInput(Keys.Right));
            // One key press moves the mark exactly one image pixel and raises a single move event.
            box.Press(Keys.Right);
            Assert.Equal(Pixels(4, 2), point.getAllPoint());
            AssertTemps(LibTemps(box.IRImageLibrary, Pixels(4, 2), p), point);
            Assert.Equal(new IRDrawBaseObj[] { point }, moved);
        }

        [Fact]
        public void FilterHidesMarksAndClearRemovesThem()
        {
            // A wide magenta pen makes the rectangle's edge easy to sample.
            var box = new Box { DrawIRRecColor = Color.Magenta, PenLineWidth = 3 };
            box.OpenImage(Frame().Write(dir.Path));
            box.DrawMode = IRObjType.RectObj;
            box.Drag(3, 2, 6, 4);
            box.DrawMode = IRObjType.PointObj;
            box.Drag(1, 1, 1, 1);
            box.DrawMode = IRObjType.NONE;
            // the rectangle's left edge runs along x = 240 between image rows 2 and 4
            Func<int> edge = () => box.GetIRDrawImage().GetPixel(240, 300).ToArgb();
            box.ShowIrObjType = IRObjShowType.Off;
            // With every mark hidden, this pixel gives the baseline colour without any edge.
            int hidden = edge();

            box.ShowIrObjType = IRObjShowType.All;
            AssertNear(Color.Magenta, Color.FromArgb(edge()));
            box.ShowIrObjType = IRObjShowType.Point;
            Assert.Equal(hidden, edge());
            // Pixel (5, 3) is inside the hidden rectangle.
            box.Drag(5, 3, 5, 3);
            Assert.Null(box.ClickObj);  // a hidden mark takes no click
            box.ShowIrObjType = IRObjShowType.RectAngle;
            AssertNear(Color.Magenta, Color.FromArgb(edge()));
            // With only rectangles shown, the point at (1, 1) is hidden and cannot be selected
            // either.
            box.Drag(1, 1, 1, 1);
            Assert.Null(box.ClickObj);

            box.ShowIrObjType = IRObjShowType.All;
            // After the lists are emptied, the redraw leaves no edge, so the pixel returns to the
            // baseline colour.
            box.ClearAllObj();
            Assert.Empty(box.ListRect);
            Assert.Empty(box.ListPoint);
            Assert.Equal(hidden, edge());
        }

        [Fact]
        public void SaveWritesMarksAndParametersThatOpenShowsAgain()
        {
            string path = Frame().Write(dir.Path);
            var box = new Box();
            box.OpenImage(path);
            var p = box.IRImageLibrary.IrParaSetupAll();
            p.Emiss = 0.9f;
            p.Reflec = 30;
            // The changed emissivity and reflected temperature apply to the whole file and are
            // saved with it.
            box.setIrImageParameter(p);
            box.ColorType = 2;
            box.ImageShowType = 3;
            box.DrawMode = IRObjType.PointObj;
            box.Drag(2, 1, 2, 1);
            box.Drag(4, 4, 4, 4);
            box.DrawMode = IRObjType.LineObj;
            box.Drag(0, 5, 7, 1);
            box.DrawMode = IRObjType.RectObj;
            box.Drag(3, 2, 6, 4);
            box.DrawMode = IRObjType.PointToPointObj;
            box.Drag(1, 5, 7, 0);
            // The rectangle gets its own parameter set, and the reloaded copy must keep an
            // emissivity of 0.8 rather than the file's 0.9.
            box.setObjParameter(box.ListRect[0], 0.8f, 2f, 1f, 25f, 40f, 28f);
            var before = new IRDrawBaseObj[] { box.ListPoint[0], box.ListPoint[1], box.ListLine[0], box.ListRect[0], box.ListPointToPoint[0] };
            // The marks, parameters, palette and show type are written back to the opened path,
            // which the second box then reads.
            box.SaveImage();
            box.CloseImage();

            var again = new Box();
            var told = new List<IRDrawBaseObj>();
            again.ondrawOverObj += (s, o) => told.Add(o);
            // Opening the file restores every mark and raises ondrawOverObj once for each, in list
            // order.
            Assert.True(again.OpenImage(path));
            var after = new IRDrawBaseObj[] { again.ListPoint[0], again.ListPoint[1], again.ListLine[0], again.ListRect[0], again.ListPointToPoint[0] };
            // the image page fills its mark list from ondrawOverObj
            Assert.Equal(after, told.ToArray());
            Assert.Equal(2, again.ListPoint.Count);
            for (int i = 0; i < before.Length; i++)
            {
                Assert.Equal(before[i].getAllPoint(), after[i].getAllPoint());
                Assert.Equal(before[i].Index, after[i].Index);
                IrRectDataObj a = before[i].Tempobj, b = after[i].Tempobj;
                // Temperatures and parameters must match exactly after the round trip, not only
                // approximately.
                Assert.Equal(new[] { a.MaxTemp, a.MinTemp, a.AvgTemp, a.Eess, a.Dist, a.Offset, a.Env, a.Humid, a.Reflec },
                             new[] { b.MaxTemp, b.MinTemp, b.AvgTemp, b.Eess, b.Dist, b.Offset, b.Env, b.Humid, b.Reflec });
            }
            Assert.Equal(0.8f, again.ListRect[0].Tempobj.Eess, 4);
            Assert.Equal(0.9f, again.IRImageLibrary.IrParaSetupAll().Emiss, 4);
            Assert.Equal(30f, again.IRImageLibrary.IrParaSetupAll().Reflec, 3);
            Assert.Equal(2, again.ColorType);
            Assert.Equal(3, again.ImageShowType);
        }

        [Fact]
        public void FileThatCannotBeOpenedGivesFalse()
        {
            var box = new Box();
            // A good file is opened first, so the later failures must also clear the state it left
            // behind.
            Assert.True(box.OpenImage(Frame().Write(dir.Path)));
            string junk = Path.Combine(dir.Path, "junk.hir");
            // Ten arbitrary bytes cannot form a valid file layout.
            File.WriteAllBytes(junk, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
            Assert.False(box.OpenImage(junk));
            Assert.False(box.OpenImage(Path.Combine(dir.Path, "missing.hir")));
            // After a failed open, the image, library and drawing image are all null.
            Assert.Null(box.Image);
            Assert.Null(box.IRImageLibrary);
            Assert.Null(box.GetIRDrawImage());
        }

        [Fact]
        public void NewParametersMeasureMarksAgain()
        {
            var box = new Box();
            box.OpenImage(Frame().Write(dir.Path));
            IrImageLibrary lib = box.IRImageLibrary;
            box.DrawMode = IRObjType.RectObj;
            box.Drag(0, 0, 3, 3);
            box.Drag(4, 2, 7, 5);
            IRRectObj first = box.ListRect[0], second = box.ListRect[1];
            // The second rectangle gets Index 2.
            Assert.Equal(2, second.Index);

            var p = lib.IrParaSetupAll();
            p.Emiss = 0.7f;
            // A humidity of 0.3 is stored in each mark as 30.
            p.Humid = 0.3f;
            p.Offset = 2;
            // Setting the file's parameters measures every existing mark again.
            box.setIrImageParameter(p);
            AssertTemps(LibTemps(lib, first.getAllPoint(), p), first);
            AssertTemps(LibTemps(lib, second.getAllPoint(), p), second);
            Assert.Equal(30f, second.Tempobj.Humid, 3);

            // only the selected mark, with its other parameters kept
            box.ClickObj = first;
            box.setClickObjParameter(0.5f);
            var q = p;
            q.Emiss = 0.5f;
            AssertTemps(LibTemps(lib, first.getAllPoint(), q), first);
            AssertTemps(LibTemps(lib, second.getAllPoint(), p), second);
            // Only emissivity changes. The offset of 2 set earlier for the whole file stays.
            Assert.Equal(0.5f, first.Tempobj.Eess);
            Assert.Equal(2f, first.Tempobj.Offset);
        }

        [Fact]
        public void DrawingRulesClicksLockAndEdges()
        {
            var box = new Box();
            box.OpenImage(Frame().Write(dir.Path));
            int drawn = 0;
            box.ondrawOverObj += (s, o) => drawn++;
            // a click without a drag draws no line, rectangle or difference
            foreach (var mode in new[] { IRObjType.LineObj, IRObjType.RectObj, IRObjType.PointToPointObj })
            {
                box.DrawMode = mode;
                box.Drag(3, 3, 3, 3);
            }
            Assert.Equal(0, drawn);

            box.DrawMode = IRObjType.LineObj;
            box.Drag(1, 1, 3, 2);
            box.DrawMode = IRObjType.NONE;
            // moves stop at the image's edge and keep the mark's shape
            box.updataSelectObjPos(-5, 10);
            Assert.Equal(Pixels(0, 4, 2, 5), new[] { box.ListLine[0].getAllPoint().First(), box.ListLine[0].getAllPoint().Last() }.ToList());

            // locked marks neither move nor go away
            box.DoubleLock = true;
            box.Drag(1, 4, 4, 1);
            box.Press(Keys.Delete);
            box.updataSelectObjPos(1, 0);
            Assert.Same(box.ListLine[0], box.ClickObj);
            Assert.Equal(new PointF(0, 4), box.ListLine[0].getAllPoint().First());
        }

        [Fact]
        public void MouseMapsThroughTheShownLayout()
        {
            // picture in picture: the 960 x 720 picture is zoomed into the 640 x 480 box and the IR
            // frame (640 x 480 of it) sits in its middle
            var f = new IrTestFile { MixIRZoom = 8000, MixVisibleZoom = 150 }.Add(4, Png(Color.Lime, 640, 480));
            var box = new Box();
            box.OpenImage(f.Write(dir.Path));
            box.ImageShowType = 2;
            box.DrawMode = IRObjType.PointObj;
            // Pixel (5, 2) is at (600, 320) in the 960 x 720 picture. Scaled by 2/3 into the box,
            // this gives (400, 213).
            Point at = new Point((160 + 5 * 80 + 40) * 2 / 3, (120 + 2 * 80 + 40) * 2 / 3);
            box.Down(at);
            box.Up(at);
            Assert.Equal(Pixels(5, 2), box.ListPoint.Single().getAllPoint());
        }
    }
}
