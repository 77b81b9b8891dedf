namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 兩點測距物件
    /// </summary>
    public struct IR_PointToPoint_Struct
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
        public float StartPointX;
        /// <summary>
        /// 起始點y座標(以照片高為百分比的小數)
        /// </summary>
        public float StartPointY;
        /// <summary>
        /// 結束點x座標(以照片寬為百分比的小數)
        /// </summary>
        public float EndPointX;
        /// <summary>
        /// 結束點y座標(以照片高為百分比的小數)
        /// </summary>
        public float EndPointY;
       
        /// <summary>
        /// 是否顯示起點温度,1顯示，0不顯示
        /// </summary>
        public byte showPointA;

        /// <summary>
        /// 是否顯示終點温度,1顯示，0不顯示
        /// </summary>
        public byte showPointB ;
        /// <summary>
        /// 是否顯示溫差,1顯示，0不顯示
        /// </summary>
        public byte showDelta ;



        /// <summary>
        /// 框中標注（最高最低點顯示）
        /// </summary>
        public byte ShowMark;

        /// <summary>
        /// 線起始點溫度
        /// </summary>
        public float PointATemp;
        /// <summary>
        /// 線終止點溫度
        /// </summary>
        public float PointBTemp;
        /// <summary>
        /// 兩點溫差
        /// </summary>
        public float DeltaTemp;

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
