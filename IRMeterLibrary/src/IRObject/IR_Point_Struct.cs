namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 點物件
    /// </summary>
    public struct IR_Point_Struct
    {
        /// <summary>
        /// 全局唯一標示，從1開始編號
        /// </summary>
        public ushort ID;
        /// <summary>
        /// 0為不保護，1為保護
        /// </summary>
        public byte Lock;
        /// <summary>
        /// 是否顯示 1為顯示
        /// </summary>
        public byte ShowPoint;
        /// <summary>
        /// 起始點x座標(以照片寬為百分比的小數)
        /// </summary>
        public float PointX;
        /// <summary>
        /// 起始點y座標(以照片高為百分比的小數)
        /// </summary>
        public float PointY;
        /// <summary>
        /// 點中標準溫
        /// </summary>
        public float Temp;
		/// <summary>
		/// 輻射率
		/// </summary>
		public int Eess;
		/// <summary>
		/// 距離
		/// </summary>
		public float Dist;

		/// <summary>
		/// 校正溫度
		/// </summary>
		public int Offset;
		/// <summary>
		/// 濕度
		/// </summary>
		public float humd;
		/// <summary>
		/// 環境溫度
		/// </summary>
		public float Env;
		/// <summary>
		/// 反射溫度
		/// </summary>
		public float Reflec;
	}
}
