namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 讀寫IR標準物件基本資訊
    /// </summary>
    public struct IR_UserBasic_Struct
    {
        /// <summary>
        /// 物件種類數量
        /// </summary>
        public int Count;
        /// <summary>
        /// 指標位置
        /// </summary>
        public int pointer;
        /// <summary>
        /// 當前物件里的色盤
        /// </summary>
        public ushort UserColor;
        /// <summary>
        /// 當前物件里的源類型，0為真彩，1為紅外，2為可見光
        /// </summary>
        public ushort UserImageType;
        /// <summary>
        /// 物件里的亮度值，以萬分比的方式表示到短整型里保存
        /// </summary>
        public int UserLevel;
        /// <summary>
        /// 當前物件里對比度，以萬分比的方式表示到短整型里保存
        /// </summary>
        public int UserSpan;
        /// <summary>
        /// 物件里的最高溫
        /// </summary>
        public float MaxTemp;
        /// <summary>
        /// 物件里的最低溫
        /// </summary>
        public float MinTemp;
        /// <summary>
        /// IR物件的Software版本編號
        /// </summary>
        public short VersionCode;
        /// <summary>
        /// 顯示器型態
        /// </summary>
        public byte ShowMax;
        /// <summary>
        /// 顯示器型態
        /// </summary>
        public byte ShowMin;
        /// <summary>
        /// 官方的LOGO中心點X
        /// </summary>
        public float IrUserOfficeX;
        /// <summary>
        /// 官方的LOGO中心點Y
        /// </summary>
        public float IrUserOfficeY;

        /// <summary>
        /// 顯示資料取決於Caliper=0還是Cursor&Spot=1
        /// </summary>
        public short ShowDataType;
        /// <summary>
        /// 保留欄位
        /// </summary>
        public short Reserved;
    }
}
