using System;

namespace IRMeterLibrary.CameraFile.IR160
{
    public static class IR160struct
    {
        #region  -------------------- 測量專用 --------------------

        /// <summary>
        /// This is passed by value to native code, so the field order and widths must match the
        /// native struct exactly.
        /// </summary>
        public struct _IR_Para_Setup
        {
            public Byte emiss;
            /// <summary>
            /// The 'F' comment describes one value of this flag, and 0 means the distance is taken
            /// from the laser.
            /// </summary>
            public Byte laser_flag;//F: input distance, 0: laser calc
            public Int16 distance;
            public Int16 temp_offset;
            public Int16 rh;
            public Int16 temp_a;
            public Int16 temp_b;
            public Int16 temp_min;
            public Int16 temp_max2;
            public Int16 rfl_t;
            public Int16 nd;
            public Int16 Nuc;
            public Int16 HVStatus;// 表示高壓設置
            
            /// <summary>
            /// The 4-byte field follows 13 shorts and 2 bytes, so its offset depends on the default
            /// packing.
            /// </summary>
            public Int32 laserConst;
            public Int16 agc1_max;
            public Int16 agc1_min;
            public Int16 agc2_max;
            public Int16 agc2_min;
            public Int16 agc3_max;
            public Int16 agc3_min;
            public Int16 agc4_max;
            public Int16 agc4_min;

            public Int16 Angle;
            public Int16 ptat_t;
            public Int16 Nuc_t;
            public Int16 Laser;
        }

       

        #endregion

        #region   -------------------- 畫面專用 --------------------

        /// <summary>
        /// 色泡
        /// </summary>
        public enum ColorElementState
        {
            /// <summary>
            /// Unloaded is -1 so it never collides with a real palette index.
            /// </summary>
            Unloaded = -1,
            Default = 0,
            IronBow = 1,
            Rainbow = 2,
            YondBlack = 3,
            HotBlack = 4,
            ColdBlack = 5,
            Hotspot = 6,
            HSV = 7,
            Sepia = 8,
            RedHot = 9,
            Iron = 10
        }

        public struct CBSSettings
        {
            public double Contrast;
            public double Span;
            public double Brightness;

            public byte MinPermittedSpan;
            public byte MaxPermittedSpan;
            public double BrightnessOffset;
        }
        #endregion
          


    }
}
