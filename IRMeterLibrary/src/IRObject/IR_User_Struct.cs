using System;

namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 讀寫IR標準主要物件的基本資訊
    /// </summary>
    public struct IR_User_Struct
    {
        /// <summary>
        /// 物件類型，0為點，1為線，2為矩形框，3為兩點測距
        /// </summary>
        public byte Type;
        /// <summary>
        /// 物件數量
        /// </summary>
        public byte Count;
        /// <summary>
        /// 保留欄位
        /// </summary>
        public byte reserved1;
        /// <summary>
        /// 保留欄位
        /// </summary>
        public byte reserved2;

        /// <summary>
        /// 結構大小
        /// </summary>
        public int Size;
        /// <summary>
        /// 指標位置
        /// </summary>
        public int pointer;
        /// <summary>
        /// 保留欄位
        /// </summary>
        public int reserved;
        
    }
}
