using System.Drawing.Imaging;
using System.Resources;

namespace IRMeterLibrary
{
    /// <summary>
    /// IR类
    /// </summary>

    public class IrTempCount
    {
        /// <summary>
        /// 温度
        /// </summary>
        public float Temp { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }


    }
}
