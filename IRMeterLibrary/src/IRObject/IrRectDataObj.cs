/*
 * Holds the results for one rectangle region: maximum, minimum and average temperature, where the
 * maximum and minimum lie, whether each is shown, and the measuring parameters. Every property
 * reads and writes its own field or auto-property with no checks. Clear returns the private fields
 * to their starting values so one object can be reused across measurements.
 */
using System.Drawing;

namespace IRMeterLibrary.IRObject
{
    public class IrRectDataObj
    {
        private float maxTemp;
        private float minTemp;
        private float avgTemp;
        private PointF maxTempPoint;
        private PointF minTempPoint;
        /// <summary>
        /// Emissivity is a float here but an int in IR_Rect_Struct, so copying between them needs a
        /// conversion.
        /// </summary>
        private float eess;
        private float dist;
        /// <summary>
        /// The show flags start true, so a new object displays every value until a caller turns one
        /// off.
        /// </summary>
        private bool showMax = true;
        private bool showMin = true;
        private bool showAvg = true;
        private bool showMark = true;

        /// <summary>
        /// 框中最大溫
        /// </summary>
        public float MaxTemp
        {
            get { return maxTemp; }
            set { maxTemp = value; }
        }

        /// <summary>
        /// 框中最小溫
        /// </summary>
        public float MinTemp
        {
            get { return minTemp; }
            set { minTemp = value; }
        }

        /// <summary>
        /// 框中平均溫
        /// </summary>
        public float AvgTemp
        {
            get { return avgTemp; }
            set { avgTemp = value; }
        }

        /// <summary>
        /// 是否顯示最高溫
        /// </summary>
        public bool ShowMaxTemp
        {
            get { return showMax; }
            set { showMax = value; }
        }

        /// <summary>
        /// 是否顯示最低溫
        /// </summary>
        public bool ShowMinTemp
        {
            get { return showMin; }
            set { showMin = value; }
        }
        /// <summary>
        /// 是否顯示平均溫
        /// </summary>
        public bool ShowAvgTemp
        {
            get { return showAvg; }
            set { showAvg = value; }
        }
        /// <summary>
        /// 是否顯示最高最低點標記
        /// </summary>
        public bool ShowMark
        {
            get { return showMark; }
            set { showMark = value; }
        }
        /// <summary>
        /// 最高溫點座標
        /// </summary>
        public PointF MaxTempPoint
        {
            get { return maxTempPoint; }
            set { maxTempPoint = value; }
        }

        /// <summary>
        /// 最低溫點座標
        /// </summary>
        public PointF MinTempPoint
        {
            get { return minTempPoint; }
            set { minTempPoint = value; }
        }
        /// <summary>
        /// 輻射率
        /// </summary>
        public float Eess
        {
            get { return eess; }
            set { eess = value; }
        }

        /// <summary>
        /// 距離
        /// </summary>
        public float Dist
        {
            get { return dist; }
            set { dist = value; }
        }

        /// <summary>
        /// 反射溫度、濕度、修正值、環境溫度
        /// </summary>
        public float Reflec { get; set; }
        public float Humid { get; set; }
        public float Offset { get; set; }
        public float Env { get; set; }

        /// <summary>
        /// Resets every private field and shows all four items again; the auto-properties Reflec,
        /// Humid, Offset and Env are not touched and keep their values.
        /// </summary>
        public void Clear()
        {
			maxTemp = 0;
			minTemp = 0;
            avgTemp = 0;
            showMax = true;
            showMin = true;
            showAvg = true;
            showMark = true;
            // PointF.Empty is (0, 0), so after Clear both points report IsEmpty as true.
            maxTempPoint = PointF.Empty;
			minTempPoint = PointF.Empty;
            eess = 0;
			dist = 0;
        }
    }
}
