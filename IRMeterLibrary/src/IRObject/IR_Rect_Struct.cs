namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 框物件
    /// </summary>
    public struct IR_Rect_Struct
    {
        /// <summary>
        /// 全局唯一標示，從1開始編號
        /// </summary>
        public ushort ID;
        /// <summary>
        /// 0為不保護，1為保護
        /// </summary>
        public ushort Lock;
        /// <summary>
        /// 起始點x座標(以照片寬為百分比的小數)
        /// </summary>
        public float Left;
        /// <summary>
        /// 起始點y座標(以照片高為百分比的小數)
        /// </summary>
        public float Top;
        /// <summary>
        /// 結束點x座標(以照片寬為百分比的小數)
        /// </summary>
        public float Right;
        /// <summary>
        /// 結束點y座標(以照片高為百分比的小數)
        /// </summary>
        public float Bottom;
        /// <summary>
        /// 框中最大溫是否顯示,1顯示，0不顯示
        /// </summary>
        public byte ShowMax;
        /// <summary>
        /// 框中最小溫是否顯示,1顯示，0不顯示
        /// </summary>
        public byte ShowMin;
        /// <summary>
        /// 框中平均溫是否顯示,1顯示，0不顯示
        /// </summary>
        public byte ShowAvg;
        /// <summary>
        /// 框中標注（最高最低點顯示）
        /// </summary>
        public byte ShowMark;
        /// <summary>
        /// 框中最大溫
        /// </summary>
        public float MaxTemp;
        /// <summary>
        /// 框中最小溫
        /// </summary>
        public float MinTemp;
        /// <summary>
        /// 框中平均溫
        /// </summary>
        public float AvgTemp;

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
