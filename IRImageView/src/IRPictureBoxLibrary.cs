using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using IRImageView.DrawIRObj;
using IRMeterLibrary;
using IRMeterLibrary.IRObject;

namespace IRImageView
{
    public delegate void IRDrawObjEvent(object sender, IRDrawBaseObj obj);

    /// <summary>
    /// Shows an opened thermal image with its measurement marks. The shown Image is drawn anew with
    /// the marks whenever something changes and is zoomed into the box; marks are kept in image
    /// pixels.
    /// </summary>
    public class IRPictureBoxLibrary : PictureBox
    {
        public event IRDrawObjEvent onDrawClickObj;
        public event IRDrawObjEvent onDrawDeleteObj;
        public event IRDrawObjEvent onDrawMoveObj;
        public event IRDrawObjEvent ondrawOverObj;

        private IrImageLibrary irImage;
        private Bitmap drawImage;
        private Rectangle irRect;           // where the IR frame lies on drawImage
        private IRDrawBaseObj drawing;      // mark being drawn with the mouse
        private IRDrawBaseObj clickObj;
        private bool dragging;
        private Point lastPixel;
        private int nextKey = 1;
        private int penLineWidth = 1, imageShowType, irTransparency = 50, offsetX, offsetY;
        private TempType tempType;
        private Color maxColor = Color.Red, minColor = Color.Blue, recColor = Color.White;
        private bool showTemp = true, showGlobal, showRectMax = true, showRectMin = true;
        private IRObjShowType showType = IRObjShowType.All;

        public IRPictureBoxLibrary()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
            // Selectable so that the Delete key reaches the box after a click.
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
        }

        public IrImageLibrary IRImageLibrary { get { return irImage; } }
        public List<IRPointObj> ListPoint { get; } = new List<IRPointObj>();
        public List<IRLineObj> ListLine { get; } = new List<IRLineObj>();
        public List<IRRectObj> ListRect { get; } = new List<IRRectObj>();
        public List<IRPointToPointObj> ListPointToPoint { get; } = new List<IRPointToPointObj>();
        /// <summary>
        /// The kind of mark the mouse draws; NONE selects and moves marks.
        /// </summary>
        public IRObjType DrawMode { get; set; }
        /// <summary>
        /// Locks the marks: they cannot be moved or deleted.
        /// </summary>
        public bool DoubleLock { get; set; }
        public Bitmap VisibleImage { get { return irImage == null ? null : irImage.VisibleImage; } }

        public int PenLineWidth { get { return penLineWidth; } set { penLineWidth = value; Redraw(); } }
        public TempType IrTempType { get { return tempType; } set { tempType = value; Redraw(); } }
        public Color MaxTempColor { get { return maxColor; } set { maxColor = value; Redraw(); } }
        public Color MinTempColor { get { return minColor; } set { minColor = value; Redraw(); } }
        public Color DrawIRRecColor { get { return recColor; } set { recColor = value; Redraw(); } }
        /// <summary>
        /// Temperatures are written beside the marks.
        /// </summary>
        public bool ShowTemp { get { return showTemp; } set { showTemp = value; Redraw(); } }
        /// <summary>
        /// The hottest and coldest pixel of the whole frame are marked.
        /// </summary>
        public bool ShowDefaulGlobal { get { return showGlobal; } set { showGlobal = value; Redraw(); } }
        /// <summary>
        /// The hottest pixel of each line and rectangle is marked and its temperature written.
        /// </summary>
        public bool ShowRectMaxTemp { get { return showRectMax; } set { showRectMax = value; Redraw(); } }
        public bool ShowRectMinTemp { get { return showRectMin; } set { showRectMin = value; Redraw(); } }
        public IRObjShowType ShowIrObjType { get { return showType; } set { showType = value; Redraw(); } }
        public IRDrawBaseObj ClickObj { get { return clickObj; } set { clickObj = value; Redraw(); } }
        /// <summary>
        /// 0 IR, 1 visible light, 2 IR in the middle of the visible picture, 3 IR blended over the
        /// visible picture. Without a visible picture the IR image is shown.
        /// </summary>
        public int ImageShowType { get { return imageShowType; } set { imageShowType = value; Redraw(); } }
        /// <summary>
        /// Transparency of the IR image over the visible one, 0 (opaque) to 100.
        /// </summary>
        public int IrTransparency { get { return irTransparency; } set { irTransparency = value; Redraw(); } }
        /// <summary>
        /// Shift of the IR image over the visible one, in pixels of the IR image as shown.
        /// </summary>
        public int IRUserOffsetX { get { return offsetX; } set { offsetX = value; Redraw(); } }
        public int IRUserOffsetY { get { return offsetY; } set { offsetY = value; Redraw(); } }
        /// <summary>
        /// The palette of the IR image.
        /// </summary>
        public int ColorType
        {
            get { return irImage == null ? 0 : irImage.ColorType; }
            set { if (irImage != null) irImage.ColorType = value; }
        }

        #region 打开、关闭、保存

        /// <summary>
        /// Opens the file and shows it with the marks and settings saved in it; false when the
        /// file cannot be opened.
        /// </summary>
        public bool OpenImage(string path)
        {
            CloseImage();
            irImage = null;
            IrImageLibrary lib = new IrImageLibrary();
            try
            {
                lib.OpenImage(path);
            }
            catch (Exception ex)
            {
                Console.WriteLine("OpenImage: " + ex.Message);
                lib.CloseImage();
                return false;
            }
            if (lib.FileHandle == 0 || lib.IrImage == null)
            {
                lib.CloseImage();
                return false;
            }
            irImage = lib;
            imageShowType = 0;
            offsetX = offsetY = 0;
            ReadUserData();
            irImage.IrBimapUpdata += (handle, name, bmp) => Redraw();
            Redraw();
            return true;
        }

        public void CloseImage()
        {
            if (irImage != null)
                irImage.CloseImage();
            ListPoint.Clear();
            ListLine.Clear();
            ListRect.Clear();
            ListPointToPoint.Clear();
            clickObj = null;
            drawing = null;
            Image = null;
            if (drawImage != null)
                drawImage.Dispose();
            drawImage = null;
        }

        /// <summary>
        /// Writes the marks, the display settings and the measurement parameters back into the
        /// opened file, with the drawn image as its picture.
        /// </summary>
        public void SaveImage()
        {
            if (irImage == null || irImage.IrImage == null)
                return;
            float w = irImage.FilePara.IR_Width, h = irImage.FilePara.IR_Height;
            List<IR_Point_Struct> points = ListPoint.Select(o => new IR_Point_Struct
            {
                ID = (ushort)o.Index, Lock = (byte)(DoubleLock ? 1 : 0), ShowPoint = 1,
                PointX = o.Pts[0].X / w, PointY = o.Pts[0].Y / h, Temp = o.Tempobj.MaxTemp,
                Eess = EessToFile(o.Tempobj.Eess), Dist = o.Tempobj.Dist, Offset = OffsetToFile(o.Tempobj.Offset),
                humd = o.Tempobj.Humid, Env = o.Tempobj.Env, Reflec = o.Tempobj.Reflec
            }).ToList();
            List<IR_Line_Struct> lines = ListLine.Select(o => new IR_Line_Struct
            {
                ID = (ushort)o.Index, Lock = (ushort)(DoubleLock ? 1 : 0),
                StartPointX = o.Pts[0].X / w, StartPointY = o.Pts[0].Y / h, EndPointX = o.Pts[1].X / w, EndPointY = o.Pts[1].Y / h,
                ShowMax = (byte)(showRectMax ? 1 : 0), ShowMin = (byte)(showRectMin ? 1 : 0), ShowAvg = 1, ShowMark = 1,
                MaxTemp = o.Tempobj.MaxTemp, MinTemp = o.Tempobj.MinTemp, AvgTemp = o.Tempobj.AvgTemp,
                Eess = EessToFile(o.Tempobj.Eess), Dist = o.Tempobj.Dist, Offset = OffsetToFile(o.Tempobj.Offset),
                humd = o.Tempobj.Humid, Env = o.Tempobj.Env, Reflec = o.Tempobj.Reflec
            }).ToList();
            List<IR_Rect_Struct> rects = ListRect.Select(o => new IR_Rect_Struct
            {
                ID = (ushort)o.Index, Lock = (ushort)(DoubleLock ? 1 : 0),
                Left = o.Pts[0].X / w, Top = o.Pts[0].Y / h, Right = o.Pts[1].X / w, Bottom = o.Pts[1].Y / h,
                ShowMax = (byte)(showRectMax ? 1 : 0), ShowMin = (byte)(showRectMin ? 1 : 0), ShowAvg = 1, ShowMark = 1,
                MaxTemp = o.Tempobj.MaxTemp, MinTemp = o.Tempobj.MinTemp, AvgTemp = o.Tempobj.AvgTemp,
                Eess = EessToFile(o.Tempobj.Eess), Dist = o.Tempobj.Dist, Offset = OffsetToFile(o.Tempobj.Offset),
                humd = o.Tempobj.Humid, Env = o.Tempobj.Env, Reflec = o.Tempobj.Reflec
            }).ToList();
            List<IR_PointToPoint_Struct> diffs = ListPointToPoint.Select(o => new IR_PointToPoint_Struct
            {
                ID = (ushort)o.Index, Lock = (ushort)(DoubleLock ? 1 : 0),
                StartPointX = o.Pts[0].X / w, StartPointY = o.Pts[0].Y / h, EndPointX = o.Pts[1].X / w, EndPointY = o.Pts[1].Y / h,
                showPointA = 1, showPointB = 1, showDelta = 1, ShowMark = 1,
                PointATemp = SpotTemp(o, 0),
                PointBTemp = SpotTemp(o, 1),
                DeltaTemp = o.Tempobj.MaxTemp - o.Tempobj.MinTemp,
                Eess = EessToFile(o.Tempobj.Eess), Dist = o.Tempobj.Dist, Offset = OffsetToFile(o.Tempobj.Offset),
                humd = o.Tempobj.Humid, Env = o.Tempobj.Env, Reflec = o.Tempobj.Reflec
            }).ToList();
            IR_UserBasic_Struct basic = new IR_UserBasic_Struct
            {
                UserColor = (ushort)ColorType, UserImageType = (ushort)imageShowType,
                UserLevel = irImage.UserLevel, UserSpan = irImage.UserSpan,
                MaxTemp = irImage.LevelSpanMaxTemp, MinTemp = irImage.LevelSpanMinTemp, VersionCode = 1,
                ShowMax = (byte)(showRectMax ? 1 : 0), ShowMin = (byte)(showRectMin ? 1 : 0),
                IrUserOfficeX = offsetX, IrUserOfficeY = offsetY
            };
            byte[] user = IR_UserData_tools.UserObjToBytes(points, lines, rects, diffs, basic);
            // Picture types 1 and 2 are sized from the visible picture.
            irImage.SaveAs(irImage.FilePath, GetIRDrawImage(), user, irImage.VisibleImage == null ? 0 : imageShowType);
        }

        /// <summary>
        /// The shown image with its marks drawn; it belongs to the box and is released when the
        /// image is drawn again or closed.
        /// </summary>
        public Bitmap GetIRDrawImage()
        {
            if (drawImage == null)
                Redraw();
            return drawImage;
        }

        // The files keep emissivity in hundredths and the offset in tenths of a degree.
        private static int EessToFile(float eess) { return (int)Math.Round(eess * 100); }
        private static int OffsetToFile(float offset) { return (int)Math.Round(offset * 10); }

        /// <summary>
        /// Takes back the marks and the display settings that SaveImage wrote into the file.
        /// </summary>
        private void ReadUserData()
        {
            ReadUserIRObject user = IR_UserData_tools.BytesToUserObj(irImage.UserBytes);
            if (user == null)
                return;
            IR_UserBasic_Struct basic = user.IRBaseData;
            if (basic.UserSpan != 0)
                irImage.SetLevel_Span(basic.MinTemp, basic.MaxTemp);
            irImage.ColorType = basic.UserColor;
            if (basic.UserImageType <= 3)
                imageShowType = basic.UserImageType;
            offsetX = (int)basic.IrUserOfficeX;
            offsetY = (int)basic.IrUserOfficeY;
            showRectMax = basic.ShowMax != 0;
            showRectMin = basic.ShowMin != 0;
            foreach (IR_Point_Struct s in user.PointListData)
                AddRead(ListPoint, new IRPointObj(), s.ID, new[] { Pixel(s.PointX, s.PointY) }, s.Eess, s.Dist, s.Offset, s.Env, s.humd, s.Reflec);
            foreach (IR_Line_Struct s in user.LineListData)
                AddRead(ListLine, new IRLineObj(), s.ID, new[] { Pixel(s.StartPointX, s.StartPointY), Pixel(s.EndPointX, s.EndPointY) }, s.Eess, s.Dist, s.Offset, s.Env, s.humd, s.Reflec);
            foreach (IR_Rect_Struct s in user.RectListData)
                AddRead(ListRect, new IRRectObj(), s.ID, new[] { Pixel(s.Left, s.Top), Pixel(s.Right, s.Bottom) }, s.Eess, s.Dist, s.Offset, s.Env, s.humd, s.Reflec);
            foreach (IR_PointToPoint_Struct s in user.PointToPointListData)
                AddRead(ListPointToPoint, new IRPointToPointObj(), s.ID, new[] { Pixel(s.StartPointX, s.StartPointY), Pixel(s.EndPointX, s.EndPointY) }, s.Eess, s.Dist, s.Offset, s.Env, s.humd, s.Reflec);
        }

        private void AddRead<T>(List<T> list, T obj, int id, PointF[] pts, int eess, float dist, int offset, float env, float humid, float reflec) where T : IRDrawBaseObj
        {
            obj.Pts = pts;
            obj.Index = id;
            obj.Key = nextKey++;
            Measure(obj, eess / 100f, dist, offset / 10f, env, humid, reflec);
            list.Add(obj);
            // The image page lists a file's marks as they come, as it lists drawn ones.
            ondrawOverObj?.Invoke(this, obj);
        }

        /// <summary>
        /// The pixel at a position given as fractions of the image width and height.
        /// </summary>
        private PointF Pixel(float fx, float fy)
        {
            int w = irImage.FilePara.IR_Width, h = irImage.FilePara.IR_Height;
            return new PointF(Math.Max(0, Math.Min(w - 1, (float)Math.Round(fx * w))), Math.Max(0, Math.Min(h - 1, (float)Math.Round(fy * h))));
        }

        #endregion

        #region 测温

        /// <summary>
        /// Measures the mark again with the given parameters (emissivity 0..1, humidity in percent;
        /// the library takes humidity as a fraction) and keeps them in its own Tempobj.
        /// </summary>
        private void Measure(IRDrawBaseObj obj, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            // getRectTemp hands back one object it reuses, so its values are copied.
            IrRectDataObj r = irImage.getRectTemp(obj.getAllPoint(), emiss, dist, offset, env, humid / 100f, reflec);
            IrRectDataObj t = obj.Tempobj;
            t.MaxTemp = r.MaxTemp;
            t.MinTemp = r.MinTemp;
            t.AvgTemp = r.AvgTemp;
            t.MaxTempPoint = r.MaxTempPoint;
            t.MinTempPoint = r.MinTempPoint;
            t.Eess = r.Eess;
            t.Dist = dist;
            t.Offset = offset;
            t.Env = env;
            t.Humid = humid;
            t.Reflec = reflec;
        }

        /// <summary>
        /// The temperature of one corner of a mark, measured with the mark's parameters.
        /// </summary>
        private float SpotTemp(IRDrawBaseObj obj, int i)
        {
            IrRectDataObj t = obj.Tempobj;
            return irImage.getSpotTemp_para((int)obj.Pts[i].X, (int)obj.Pts[i].Y, t.Eess, t.Dist, t.Offset, t.Env, t.Humid / 100f, t.Reflec);
        }

        private void Measure(IRDrawBaseObj obj)
        {
            IrRectDataObj t = obj.Tempobj;
            Measure(obj, t.Eess, t.Dist, t.Offset, t.Env, t.Humid, t.Reflec);
        }

        private void MeasureWithImage(IRDrawBaseObj obj)
        {
            IR160struct._IR_Para_Setup p = irImage.IrParaSetupAll();
            Measure(obj, p.Emiss, p.Dist, p.Offset, p.Env, p.Humid * 100, p.Reflec);
        }

        /// <summary>
        /// Sets the image's measurement parameters and measures every mark again with them.
        /// </summary>
        public void setIrImageParameter(IR160struct._IR_Para_Setup para)
        {
            if (irImage == null)
                return;
            irImage.SetIrParaSetupAll(para);
            foreach (IRDrawBaseObj obj in AllObj())
                MeasureWithImage(obj);
            Redraw();
        }

        /// <summary>
        /// Measures one mark again with its own parameters (humidity in percent).
        /// </summary>
        public void setObjParameter(IRDrawBaseObj obj, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            if (irImage == null || obj == null)
                return;
            Measure(obj, emiss, dist, offset, env, humid, reflec);
            Redraw();
        }

        /// <summary>
        /// Measures the selected mark again with another emissivity.
        /// </summary>
        public void setClickObjParameter(float emiss)
        {
            if (irImage == null || clickObj == null)
                return;
            IrRectDataObj t = clickObj.Tempobj;
            Measure(clickObj, emiss, t.Dist, t.Offset, t.Env, t.Humid, t.Reflec);
            Redraw();
        }

        #endregion

        #region 标记

        private IEnumerable<IRDrawBaseObj> AllObj()
        {
            return ListRect.Cast<IRDrawBaseObj>().Concat(ListLine).Concat(ListPointToPoint).Concat(ListPoint);
        }

        private bool Shown(IRObjType type)
        {
            switch (showType)
            {
                case IRObjShowType.Off:
                case IRObjShowType.Stop:
                    return false;
                case IRObjShowType.Point: return type == IRObjType.PointObj;
                case IRObjShowType.Line: return type == IRObjType.LineObj;
                case IRObjShowType.Diff: return type == IRObjType.PointToPointObj;
                case IRObjShowType.RectAngle: return type == IRObjType.RectObj;
                default: return true;
            }
        }

        public void ClearAllObj()
        {
            ListPoint.Clear();
            ListLine.Clear();
            ListRect.Clear();
            ListPointToPoint.Clear();
            clickObj = null;
            Redraw();
        }

        /// <summary>
        /// Moves the selected mark by (dx, dy) image pixels.
        /// </summary>
        public void updataSelectObjPos(int dx, int dy)
        {
            if (irImage == null || clickObj == null || DoubleLock)
                return;
            MoveObj(clickObj, dx, dy);
        }

        /// <summary>
        /// Moves a mark, kept inside the image, measures it again and tells onDrawMoveObj.
        /// </summary>
        private void MoveObj(IRDrawBaseObj obj, int dx, int dy)
        {
            int w = irImage.FilePara.IR_Width, h = irImage.FilePara.IR_Height;
            dx = (int)Math.Max(-obj.Pts.Min(p => p.X), Math.Min(w - 1 - obj.Pts.Max(p => p.X), dx));
            dy = (int)Math.Max(-obj.Pts.Min(p => p.Y), Math.Min(h - 1 - obj.Pts.Max(p => p.Y), dy));
            if (dx == 0 && dy == 0)
                return;
            for (int i = 0; i < obj.Pts.Length; i++)
                obj.Pts[i] = new PointF(obj.Pts[i].X + dx, obj.Pts[i].Y + dy);
            Measure(obj);
            Redraw();
            onDrawMoveObj?.Invoke(this, obj);
        }

        private void DeleteObj(IRDrawBaseObj obj)
        {
            ListPoint.Remove(obj as IRPointObj);
            ListLine.Remove(obj as IRLineObj);
            ListRect.Remove(obj as IRRectObj);
            ListPointToPoint.Remove(obj as IRPointToPointObj);
            if (clickObj == obj)
                clickObj = null;
            Redraw();
            onDrawDeleteObj?.Invoke(this, obj);
        }

        /// <summary>
        /// The shown mark under an image pixel; points before differences, lines and rectangles.
        /// </summary>
        private IRDrawBaseObj HitObj(Point p)
        {
            // About 8 pixels of the box, but at least the pixel itself.
            float scale = Math.Min(ClientSize.Width / (float)drawImage.Width, ClientSize.Height / (float)drawImage.Height) * irRect.Width / irImage.FilePara.IR_Width;
            float near = Math.Max(0.5f, 8 / scale);
            return AllObj().Reverse().FirstOrDefault(o => Shown(o.Type) && o.Contains(p.X, p.Y, near));
        }

        #endregion

        #region 鼠标与键盘

        /// <summary>
        /// The image pixel under a point of the box (the image is zoomed and centred in it).
        /// </summary>
        private Point ToPixel(Point e)
        {
            float s = Math.Min(ClientSize.Width / (float)drawImage.Width, ClientSize.Height / (float)drawImage.Height);
            float x = (e.X - (ClientSize.Width - drawImage.Width * s) / 2) / s;
            float y = (e.Y - (ClientSize.Height - drawImage.Height * s) / 2) / s;
            int w = irImage.FilePara.IR_Width, h = irImage.FilePara.IR_Height;
            int px = (int)Math.Floor((x - irRect.X) * w / irRect.Width);
            int py = (int)Math.Floor((y - irRect.Y) * h / irRect.Height);
            return new Point(Math.Max(0, Math.Min(w - 1, px)), Math.Max(0, Math.Min(h - 1, py)));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (drawImage != null && showType != IRObjShowType.Stop && e.Button == MouseButtons.Left)
            {
                Point p = ToPixel(e.Location);
                switch (DrawMode)
                {
                    case IRObjType.PointObj: drawing = new IRPointObj { Pts = new PointF[] { p } }; break;
                    case IRObjType.LineObj: drawing = new IRLineObj { Pts = new PointF[] { p, p } }; break;
                    case IRObjType.RectObj: drawing = new IRRectObj { Pts = new PointF[] { p, p } }; break;
                    case IRObjType.PointToPointObj: drawing = new IRPointToPointObj { Pts = new PointF[] { p, p } }; break;
                    default:
                        IRDrawBaseObj hit = HitObj(p);
                        ClickObj = hit;
                        if (hit != null)
                        {
                            dragging = !DoubleLock;
                            lastPixel = p;
                            onDrawClickObj?.Invoke(this, hit);
                        }
                        break;
                }
                if (drawing != null)
                {
                    MeasureWithImage(drawing);
                    Redraw();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (drawImage != null && (drawing != null || dragging))
            {
                Point p = ToPixel(e.Location);
                if (drawing != null)
                {
                    drawing.Pts[drawing.Pts.Length - 1] = p;
                    Measure(drawing);
                    Redraw();
                }
                else if (clickObj != null)
                {
                    MoveObj(clickObj, p.X - lastPixel.X, p.Y - lastPixel.Y);
                    lastPixel = p;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragging = false;
            IRDrawBaseObj obj = drawing;
            drawing = null;
            // A line, rectangle or difference needs two different pixels.
            if (obj != null && (obj.Pts.Length == 1 || obj.Pts[0] != obj.Pts[1]))
            {
                if (obj is IRRectObj)
                    obj.Pts = new PointF[] { new PointF(obj.Pts.Min(q => q.X), obj.Pts.Min(q => q.Y)), new PointF(obj.Pts.Max(q => q.X), obj.Pts.Max(q => q.Y)) };
                IEnumerable<IRDrawBaseObj> same = AllObj().Where(o => o.Type == obj.Type);
                obj.Index = same.Any() ? same.Max(o => o.Index) + 1 : 1;
                obj.Key = nextKey++;
                if (obj is IRPointObj) ListPoint.Add((IRPointObj)obj);
                if (obj is IRLineObj) ListLine.Add((IRLineObj)obj);
                if (obj is IRRectObj) ListRect.Add((IRRectObj)obj);
                if (obj is IRPointToPointObj) ListPointToPoint.Add((IRPointToPointObj)obj);
                ClickObj = obj;
                ondrawOverObj?.Invoke(this, obj);
            }
            else if (obj != null)
                Redraw();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// The arrow keys are the box's own (they move the selected mark), so a WinForms container,
        /// such as the WPF page's host, does not take them to move the focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Left || keyData == Keys.Up || keyData == Keys.Right || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && clickObj != null && !DoubleLock)
                DeleteObj(clickObj);
            else if (e.KeyCode == Keys.Left)
                updataSelectObjPos(-1, 0);
            else if (e.KeyCode == Keys.Up)
                updataSelectObjPos(0, -1);
            else if (e.KeyCode == Keys.Right)
                updataSelectObjPos(1, 0);
            else if (e.KeyCode == Keys.Down)
                updataSelectObjPos(0, 1);
            base.OnKeyDown(e);
        }

        #endregion

        #region 绘图

        /// <summary>
        /// Draws the image for ImageShowType with the shown marks and puts it in the box.
        /// </summary>
        private void Redraw()
        {
            if (irImage == null || irImage.IrImage == null)
                return;
            Bitmap old = drawImage;
            drawImage = Compose();
            Image = drawImage;
            if (old != null)
                old.Dispose();
        }

        private Bitmap Compose()
        {
            Bitmap ir = irImage.IrImage, vis = irImage.VisibleImage;
            IR160struct.File_Para_t fp = irImage.FilePara;
            int w = fp.IR_Width, h = fp.IR_Height;
            int mode = vis == null ? 0 : imageShowType;
            Bitmap bmp;
            if (mode == 0)
            {
                // The IR image alone, enlarged to at least 640 pixels wide so the marks' text is legible.
                int k = Math.Max(1, (int)Math.Ceiling(640.0 / w));
                bmp = new Bitmap(w * k, h * k);
                irRect = new Rectangle(0, 0, w * k, h * k);
            }
            else
            {
                // The IR frame is enlarged by Mix_IR_Zoom and the visible picture by
                // Mix_Visible_Zoom (hundredths), both centred, so that they cover the same scene.
                float iz = irImage.isMerge ? fp.Mix_IR_Zoom / 100f : vis.Width / (float)w;
                float vz = irImage.isMerge ? fp.Mix_Visible_Zoom / 100f : 1f;
                Size irSize = new Size((int)(w * iz), (int)(h * iz));
                Size visSize = new Size((int)(vis.Width * vz), (int)(vis.Height * vz));
                Size canvas = mode == 3 ? irSize : visSize;
                Rectangle visRect = new Rectangle((canvas.Width - visSize.Width) / 2, (canvas.Height - visSize.Height) / 2, visSize.Width, visSize.Height);
                irRect = new Rectangle((canvas.Width - irSize.Width) / 2 + offsetX, (canvas.Height - irSize.Height) / 2 + offsetY, irSize.Width, irSize.Height);
                if (mode == 1)
                {
                    // The visible picture at its own size; the marks stay where the IR frame lies.
                    canvas = vis.Size;
                    irRect = new Rectangle((int)((irRect.X - visRect.X) / vz), (int)((irRect.Y - visRect.Y) / vz), (int)(irSize.Width / vz), (int)(irSize.Height / vz));
                    visRect = new Rectangle(Point.Empty, vis.Size);
                }
                bmp = new Bitmap(canvas.Width, canvas.Height);
                using (Graphics g = Graphics.FromImage(bmp))
                    g.DrawImage(vis, visRect);
            }
            using (Graphics g = Graphics.FromImage(bmp))
            {
                if (mode != 1)
                {
                    ImageAttributes attr = new ImageAttributes();
                    float alpha = mode == 0 ? 1f : Math.Max(0, Math.Min(100, 100 - irTransparency)) / 100f;
                    attr.SetColorMatrix(new ColorMatrix { Matrix33 = alpha });
                    attr.SetWrapMode(WrapMode.TileFlipXY);  // no faded edges
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    g.DrawImage(ir, irRect, 0, 0, w, h, GraphicsUnit.Pixel, attr);
                    g.PixelOffsetMode = PixelOffsetMode.Default;
                }
                g.SmoothingMode = SmoothingMode.AntiAlias;
                DrawMarks(g, bmp.Height);
            }
            return bmp;
        }

        /// <summary>
        /// The centre of an image pixel on the drawn image.
        /// </summary>
        private PointF ToDraw(PointF p)
        {
            return new PointF(irRect.X + (p.X + 0.5f) * irRect.Width / irImage.FilePara.IR_Width,
                              irRect.Y + (p.Y + 0.5f) * irRect.Height / irImage.FilePara.IR_Height);
        }

        private void DrawMarks(Graphics g, int height)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(10, height / 36), GraphicsUnit.Pixel))
            using (Pen pen = new Pen(recColor, penLineWidth))
            {
                float cross = Math.Max(4, height / 60f);
                if (showGlobal && showType != IRObjShowType.Stop)
                {
                    DrawCross(g, maxColor, ToDraw(irImage.RectMaxTempPoint), cross, showTemp ? TempText(irImage.RectMaxTemp) : null, font);
                    DrawCross(g, minColor, ToDraw(irImage.RectMinTempPoint), cross, showTemp ? TempText(irImage.RectMinTemp) : null, font);
                }
                List<IRDrawBaseObj> list = AllObj().Where(o => Shown(o.Type)).ToList();
                if (drawing != null)
                    list.Add(drawing);
                foreach (IRDrawBaseObj obj in list)
                {
                    PointF[] pts = obj.Pts.Select(ToDraw).ToArray();
                    IrRectDataObj t = obj.Tempobj;
                    string name, temps;
                    switch (obj.Type)
                    {
                        case IRObjType.PointObj:
                            DrawCross(g, recColor, pts[0], cross, null, font);
                            name = "P";
                            temps = TempText(t.MaxTemp);
                            break;
                        case IRObjType.PointToPointObj:
                            DrawCross(g, recColor, pts[0], cross, null, font);
                            DrawCross(g, recColor, pts[1], cross, null, font);
                            using (Pen dash = new Pen(recColor, penLineWidth) { DashStyle = DashStyle.Dash })
                                g.DrawLine(dash, pts[0], pts[1]);
                            name = "D";
                            temps = "Δ" + DiffText(t.MaxTemp, t.MinTemp);
                            break;
                        default:
                            if (obj.Type == IRObjType.LineObj)
                            {
                                g.DrawLine(pen, pts[0], pts[1]);
                                name = "L";
                            }
                            else
                            {
                                // The rectangle encloses its edge pixels.
                                float hw = irRect.Width / (2f * irImage.FilePara.IR_Width), hh = irRect.Height / (2f * irImage.FilePara.IR_Height);
                                g.DrawRectangle(pen, pts[0].X - hw, pts[0].Y - hh, pts[1].X - pts[0].X + 2 * hw, pts[1].Y - pts[0].Y + 2 * hh);
                                name = "R";
                            }
                            temps = "";
                            if (showRectMax)
                            {
                                DrawCross(g, maxColor, ToDraw(t.MaxTempPoint), cross, null, font);
                                temps += "Max " + TempText(t.MaxTemp) + " ";
                            }
                            if (showRectMin)
                            {
                                DrawCross(g, minColor, ToDraw(t.MinTempPoint), cross, null, font);
                                temps += "Min " + TempText(t.MinTemp) + " ";
                            }
                            temps += "Avg " + TempText(t.AvgTemp);
                            break;
                    }
                    name += obj.Index;
                    string text;
                    if (showType == IRObjShowType.OnlyShowTemp)
                        text = temps;
                    else if (showType == IRObjShowType.ShowNameValue)
                        text = name + ": " + temps;
                    else
                        text = showTemp ? name + " " + temps : name;
                    using (Brush b = new SolidBrush(recColor))
                        g.DrawString(text, font, b, pts[0].X + cross, pts[0].Y + cross);
                    if (obj == clickObj)
                        foreach (PointF p in pts)
                            g.FillRectangle(Brushes.Yellow, p.X - cross / 2, p.Y - cross / 2, cross, cross);
                }
            }
        }

        private void DrawCross(Graphics g, Color color, PointF p, float size, string text, Font font)
        {
            using (Pen pen = new Pen(color, penLineWidth))
            {
                g.DrawLine(pen, p.X - size, p.Y, p.X + size, p.Y);
                g.DrawLine(pen, p.X, p.Y - size, p.X, p.Y + size);
            }
            if (text != null)
                using (Brush b = new SolidBrush(color))
                    g.DrawString(text, font, b, p.X + size, p.Y + size);
        }

        /// <summary>
        /// A Celsius temperature in the unit of IrTempType.
        /// </summary>
        private string TempText(float celsius)
        {
            return IR_Tools.TempToString(celsius, tempType == TempType.Value_F ? 1 : tempType == TempType.Value_K ? 2 : 0);
        }

        private string DiffText(float hot, float cold)
        {
            if (tempType == TempType.Value_F)
                return ((hot - cold) * 1.8f).ToString("F1") + "°F";
            return (hot - cold).ToString("F1") + (tempType == TempType.Value_K ? "K" : "°C");
        }

        #endregion
    }
}
