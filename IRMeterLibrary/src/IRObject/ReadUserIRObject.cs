/*
 * Holds what BytesToUserObj decodes, the basic struct plus one list per object type; it fills all
 * four lists, leaving empty ones for absent types.
 */
using System.Collections.Generic;

namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 讀取的線、點、框的UserData
    /// </summary>
    public class ReadUserIRObject
    {
        public IR_UserBasic_Struct IRBaseData { get; set; }
        public List<IR_Line_Struct> LineListData { get; set; }
        public List<IR_Point_Struct> PointListData { get; set; }
        public List<IR_Rect_Struct> RectListData { get; set; }
        public List<IR_PointToPoint_Struct> PointToPointListData { get; set; }
    }
}
