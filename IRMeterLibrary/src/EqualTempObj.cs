using System.Drawing;

namespace IRMeterLibrary
{
    /// <summary>
    /// 等温线: one isotherm band. Pixels whose AD lies above Temp1, below Temp2 or between the two
    /// (as Mode says) are drawn in Color when Enable is set.
    /// </summary>
    public class EqualTempObj
    {
        public enum EqualMode
        {
            Above = 0,
            Between = 1,
            Less = 2,
            UPON = Above,
            BETWEEN = Between,
            DOWN = Less
        }

        public int Index;
        public bool Enable;
        public Color Color = Color.Red;
        public EqualMode Mode = EqualMode.Above;
        public float Temp1;
        public float Temp2;
        public bool isUpdata = true;
        public int Temp1AD;
        public int Temp2AD;
    }
}
