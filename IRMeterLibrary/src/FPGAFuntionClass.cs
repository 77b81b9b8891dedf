/*
 * Declares P/Invoke entry points into a native DLL for temperature calculation, parameter access
 * and saving. FPGA_open returns a uint handle, and every other function, FPGA_close included,
 * takes that handle as its first argument, so calls need a handle from an earlier open.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using IRMeterLibrary.IRObject;



namespace IRMeterLibrary
{
    public static class FPGAFuntionClass
    {
        [DllImport("FPGA_CalcTemp_List.dll")]
        public static extern uint FPGA_open(string _fileName);

        [DllImport("FPGA_CalcTemp_List.dll")]
        public static extern int FPGA_close(uint fileHandle);

        [DllImport("FPGA_CalcTemp_List.dll")]
        public static extern float getSpotTemp(uint fileHandle ,int _ad);

		[DllImport("FPGA_CalcTemp_List.dll")]
		public static extern UInt16 getAD(uint fileHandle, float _temp);

        /// <summary>
        /// The struct crosses by value in its sequential layout, so its managed field order has to
        /// match what the native side reads.
        /// </summary>
        [DllImport("FPGA_CalcTemp_List.dll")]
        public static extern IR160struct._IR_Para_Setup getIRParaSetup(uint fileHandle);

        [DllImport("FPGA_CalcTemp_List.dll")]
        public static extern void setIRParaSetup(uint fileHandle,IR160struct._IR_Para_Setup _paraSetup);

        [DllImport("FPGA_CalcTemp_List.dll")]
        public static extern int saveas(uint fileHandle,string _fileName,byte[] jpegData,int jpegLength,byte[] userData,int userLength);

		[DllImport("FPGA_CalcTemp_List.dll")]
		public static extern float getSpotTemp_para(uint fileHandle,int _ad, float emiss, float dist, float offset, float Env, float Humid, float Reflec);
    }
}
