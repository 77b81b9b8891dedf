using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IRImageView.DrawIRObj;
using IRMeterLibrary;

namespace IRImageView
{
    public delegate void IRDrawObjEvent(object sender, IRDrawBaseObj obj);

    /// <summary>
    /// Shows an opened thermal image with its measurement marks.
    /// </summary>
    public class IRPictureBoxLibrary : PictureBox
    {
        public event IRDrawObjEvent onDrawClickObj;
        public event IRDrawObjEvent onDrawDeleteObj;
        public event IRDrawObjEvent onDrawMoveObj;
        public event IRDrawObjEvent ondrawOverObj;

        public IrImageLibrary IRImageLibrary { get; private set; }
        public int PenLineWidth { get; set; } = 1;
        public TempType IrTempType { get; set; }
        public Color MaxTempColor { get; set; } = Color.Red;
        public Color MinTempColor { get; set; } = Color.Blue;
        public Color DrawIRRecColor { get; set; } = Color.White;
        public bool DoubleLock { get; set; }
        public bool ShowTemp { get; set; } = true;
        public bool ShowDefaulGlobal { get; set; }
        public bool ShowRectMaxTemp { get; set; } = true;
        public bool ShowRectMinTemp { get; set; } = true;
        public List<IRPointObj> ListPoint { get; } = new List<IRPointObj>();
        public List<IRLineObj> ListLine { get; } = new List<IRLineObj>();
        public List<IRRectObj> ListRect { get; } = new List<IRRectObj>();
        public List<IRPointToPointObj> ListPointToPoint { get; } = new List<IRPointToPointObj>();
        public IRDrawBaseObj ClickObj { get; set; }
        public IRObjShowType ShowIrObjType { get; set; }
        public IRObjType DrawMode { get; set; }
        public int ImageShowType { get; set; }
        public int IrTransparency { get; set; }
        public int ColorType { get; set; }
        public int IRUserOffsetX { get; set; }
        public int IRUserOffsetY { get; set; }
        public Bitmap VisibleImage { get; private set; }

        public bool OpenImage(string path) { return false; }
        public void CloseImage() { }
        public void SaveImage() { }
        public Bitmap GetIRDrawImage() { return null; }
        public void setIrImageParameter(IR160struct._IR_Para_Setup para) { }
        public void setObjParameter(IRDrawBaseObj obj, float emiss, float dist, float offset, float env, float humid, float reflec) { }
        public void setClickObjParameter(float emiss) { }
        public void updataSelectObjPos(int dx, int dy) { }
        public void ClearAllObj() { }
    }
}
