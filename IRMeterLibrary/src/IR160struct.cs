using System;
using System.Runtime.InteropServices;

namespace IRMeterLibrary
{
    public static class IR160struct
    {
        #region  -------------------- 測量專用 --------------------

        /// <summary>
        /// This is passed by value to native code, so the field order and widths must match the
        /// native struct exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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

            // Measurement parameters as the callers read and write them: emissivity 0..1, distance in
            // metres, offset, ambient and reflected temperature in degrees Celsius, humidity 0..1.
            public float Emiss;
            public float Dist;
            public float Offset;
            public float Env;
            public float Humid;
            public float Reflec;
        }

        #endregion

        #region  -------------------- 文件結構 --------------------

        /// <summary>
        /// File header; its offset is held in the last 4 bytes of the file, and TypeNum section
        /// directory entries (Type_Data_t) follow it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct File_Para_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Flag;             // model name, NUL padded
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string Serial_Num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Save_Time;        // yyyyMMddHHmmss
            public UInt16 IR_Width;
            public UInt16 IR_Height;
            public UInt16 Image_Width;
            public UInt16 Image_Height;
            public UInt16 SaveAs_JPEG_Width;
            public UInt16 SaveAs_JPEG_Height;
            public UInt16 Mix_IR_Zoom;
            public UInt16 Mix_Visible_Zoom;
            public Int32 TypeNum;
        }

        /// <summary>
        /// Section directory entry: type 0 IR data, 1 sound, 3 notes, 4 visible JPEG, 6 user data,
        /// 7 multimeter, 9 YUV visible image, 200 float temperatures.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Type_Data_t
        {
            public Int32 type;
            public Int32 pointer;
            public Int32 length;
        }

        /// <summary>
        /// Header of the IR section; the 16-bit AD samples start 1792 bytes past it. Max_Temp and
        /// Min_Temp are stored in tenths of a degree Celsius with 100 degrees added, Emiss in hundredths.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IR_Header_t
        {
            public Int16 Emiss;
            public Int16 Max_Temp;
            public Int16 Min_Temp;
            public Int16 Temp_Range;
            public Int16 Color;
            public Int32 FPGA_Level;
            public Int32 FPGA_Span;
            public float Env;               // degrees Celsius
            public float Humid;             // percent
            public float Ref_Temp;          // degrees Celsius
            public float Distance;          // metres
            public float Offset;            // degrees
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
