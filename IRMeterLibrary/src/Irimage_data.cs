/*
 * Loads a radiometric image file and walks its type table to pull out the infrared AD frame,
 * notes, sound, visible-light picture and extra data blocks. It renders the AD values through a
 * 256-entry colour palette into a bitmap. A native handle opened on the same path does
 * AD-to-temperature conversion, holds the measurement parameters and saves; with the handle at 0
 * the getSpotTemp family returns 0. OpenImage must run first: it resets per-file state, and its
 * ColorType assignment triggers the first render, which fills the AD list, extreme points and AD
 * histogram. Later palette, level/span and isotherm changes redraw through RefreshBitmap and
 * report through events.
 */
using IRMeterLibrary.IRObject;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IRMeterLibrary
{
    /// <summary>
    /// Reads the inherited imagebytes, headdata, nowdatanum and filename members, which must
    /// describe the opened file before the type table is walked.
    /// </summary>
    public  class Irimage_data : Base_Irimage_data
    {

        /// <summary>
        /// Native handle from FPGA_open. A value of 0 means no file is open, and the temperature
        /// conversions in this class then return 0.
        /// </summary>
        private uint fileHandle;
        private byte[] audioFile =null;
        private string userstr;
        private Bitmap visibleImage = null;//可见光图片
        private Bitmap irImage=null;//红外图片
        private byte[] userByres = null;
        private int colortype = 0;
        /// <summary>
        /// Byte offset of the first AD sample: the IR block's pointer plus 1792. Samples follow as
        /// consecutive 2-byte values in row order.
        /// </summary>
        private int irStartIndex;

        private IR160struct.IR_Header_t IR_head;
        /// <summary>
        /// One AD value per IR pixel in row order. The first render after OpenImage fills it, and
        /// later renders and every point lookup reuse it.
        /// </summary>
        private List<UInt16> adList = new List<UInt16>();

        /// <summary>
        /// If either userLevel or userSpan is 0, RefreshBitmap uses the header's FPGA level and
        /// span instead.
        /// </summary>
        private int userLevel;//控制红外位深显示亮度 
        private int userSpan;//增益 位深* 增益= 全部温度
        /// <summary>
        /// Measuring range in degrees, set from the header's Temp_Range. A code outside 0-2 leaves
        /// the values from the previously opened file.
        /// </summary>
        private int maxRange;
        private int minRange;
        /// <summary>
        /// Palette indexed 0-255 by colour index, with columns R, G and B, loaded from Colordata
        /// for the current colortype. It is null after CloseImage.
        /// </summary>
        private int[,] selectcolortpye;
        //之前框选测温对象
        private IrRectDataObj tempobj;
        /// <summary>
        /// The value -99999 marks a temperature not yet computed. RectMaxTemp and RectMinTemp
        /// convert the matching AD on their first read.
        /// </summary>
        private float rectMaxtemp = -99999, rectMintemp = -99999, rectMidtemp;
        private Point rectMaxtempPoint, rectMintempPoint, rectMidtempPoint;
        /// <summary>
        /// The first render raises rectMaxAD and lowers rectMinAD towards the frame's extremes,
        /// skipping 0xFFFF samples.
        /// </summary>
        private int rectMaxAD = 0;
        private int rectMinAD = 999999;

        //通过level与span修改画面所看到的最大与最小温度
        private float levelSpanMaxTemp, levelSpanMinTemp;
        #region 温度分析
        /// <summary>
        /// Histogram of AD value to pixel count. A render builds it only while it is empty, and
        /// AdTempList reads it.
        /// </summary>
        private Dictionary<int, int> listADN = new Dictionary<int, int>();
        /// <summary>
        /// Cache of one-decimal temperature string to pixel count. AdTempList rebuilds it when
        /// empty; it is cleared on open, on close and when parameters are set.
        /// </summary>
        private Dictionary<String, int> adTempList = new Dictionary<string, int>();
        private int maxTempcount = 0;
        /// <summary>
        /// Measurement parameters read from the native handle at open. getSpotTemp uses them for
        /// every conversion that takes no explicit parameters.
        /// </summary>
        private IR160struct._IR_Para_Setup irParaSetup;
        private ImageFormat saveImageFormat = ImageFormat.Jpeg;
        private int tempSpan = 0;
        private byte[] multimeter;
        private LockBitmap lockBitmap;
        /// <summary>
        /// Isotherms, each with an Index equal to its list position. They are applied in list
        /// order, so a later enabled entry overrides an earlier one's colour on the same pixel.
        /// </summary>
        private List<EqualTempObj> equalList = new List<EqualTempObj>();
        public Irimage_data()
        {
            saveImageFormat = ImageFormat.Jpeg;
        }
        #endregion
        #region 获取状态
        public IR160struct.IR_Header_t IRHeader
        {
            get
            {
                return IR_head;
            }
        }

        public Bitmap VisibleImage
        {
            get
            {
                return visibleImage;
            }
        }

        public Bitmap IrImage
        {
            get
            {
                return irImage;
            }
        }

        public List<UInt16> AdList
        {
            get
            {
                return adList;
            }
        }
        /// <summary>
        /// Built lazily on first read. It converts each distinct AD value to a temperature, merges
        /// counts whose temperatures round to the same one-decimal string, and tracks the largest
        /// count in maxTempcount, counted afresh at each rebuild. It stays empty until a render
        /// has filled listADN.
        /// </summary>
        public Dictionary<String, int> AdTempList
        {
            get
            {
                if (adTempList.Count == 0)
                {
                    maxTempcount = 0;
                    Dictionary<float, int> tempCounts = new Dictionary<float, int>();
                    foreach (var adCount in listADN)
                    {
                        // Several AD values can convert to the same float. Their counts are added
                        // here, before the string rounding below merges further.
                        float temp = getSpotTemp(adCount.Key);
                        if (!tempCounts.ContainsKey(temp))
                            tempCounts.Add(temp, adCount.Value);
                        else
                            tempCounts[temp] += adCount.Value;
                    }
                    foreach (var keypair in tempCounts)
                    {
                        float temperature = keypair.Key;
                        // Example: 25.03 and 25.04 both become "25.0", so their counts are summed
                        // under one key.
                        String key_val = temperature.ToString("F1");
                        if (!adTempList.ContainsKey(key_val))
                        {
                            adTempList.Add(key_val, keypair.Value);
                        }
                        else
                        {
                            adTempList[key_val] += keypair.Value;
                        }
                        if (adTempList[key_val] > maxTempcount)
                            maxTempcount = adTempList[key_val];
                    }
                }
                return adTempList;
            }
        }

        /// <summary>
        /// Largest single count found by the last AdTempList rebuild. It is meaningful only once
        /// AdTempList has been read after the cache was cleared.
        /// </summary>
        public int MaxTempCount
        {
            get
            {
                return maxTempcount;
            }
        }



        public byte[] AudioFile
        {
            get
            {
                return audioFile;
            }
        }

        public byte[] UserBytes
        {
            get
            {
                return userByres;
            }
        }

        public uint FileHandle
        {
            get
            {
                return fileHandle;
            }
        }

        public int MinRange
        {
            get
            {
                return minRange;
            }

        }

        public int MaxRange
        {
            get
            {
                return maxRange;
            }

        }

        public int UserSpan
        {
            get
            {
                return userSpan;
            }

        }

        public int UserLevel
        {
            get
            {
                return userLevel;
            }

        }
        #endregion
        #region IR_DLLMethod
        /// <summary>
        /// Notes text from the type 3 record. OpenImage sets it to an empty string, and it stays
        /// empty when the file has no notes.
        /// </summary>
        public String getUserStr
        {
            get
            {
                return userstr;
            }

        }

        public delegate void IrOpenEventHandler(uint fileHandle, string fileName);
        /// <summary>
        /// Raised at the end of OpenImage, after the first render has run.
        /// </summary>
        public event IrOpenEventHandler IrOpenEvent;
        public delegate void IrImageUpdataEventHandler(uint fileHandle, string fileName, Bitmap bmp);
        /// <summary>
        /// Raised after each completed render, passing irImage itself. Later renders redraw that
        /// same bitmap in place, and OpenImage and CloseImage dispose it.
        /// </summary>
        public event IrImageUpdataEventHandler IrBimapUpdata;

        public delegate void IrColorUpdataEventHandler(uint fileHandle, string fileName, int colorIndex, int[,] colorArr);
        /// <summary>
        /// Raised only when ColorType actually changes, passing the new palette.
        /// </summary>
        public event IrColorUpdataEventHandler IrColorUpdata;
        public delegate void IrEqualTempUpdataEventHandler(uint fileHandle, string fileName, EqualTempObj eobj);
        /// <summary>
        /// Raised by UpataEqualTemp for each isotherm whose isUpdata flag is set, before the
        /// redraw.
        /// </summary>
        public event IrEqualTempUpdataEventHandler IrEqualTempUpdata;
        public delegate void IrLevelSpanEventHandler(uint fileHandle, string fileName, float maxTemp, float minTemp);
        /// <summary>
        /// Raised after a level/span change, passing the top temperature first and then the bottom
        /// one.
        /// </summary>
        public event IrLevelSpanEventHandler IrLevelSpanEvent;
        /// <summary>
        /// Resets the per-file state before loading, so extremes, AD samples, isotherms and caches
        /// from the previous file do not leak into the new one.
        /// </summary>
        public void OpenImage(string path)
        {
            if (irImage != null) irImage.Dispose();
            irImage = null;
            rectMaxAD = 0;
            rectMinAD = 999999;
            rectMaxtemp = -99999;
            rectMintemp = -99999;
            colorStatisticsMaxNumber = -1;
            adList.Clear();
            equalList.Clear();
            audioFile = null;
            if (visibleImage != null) visibleImage.Dispose();
            visibleImage = null;
            userstr = "";
            userByres = null;
            // Setting -1 makes the ColorType assignment at the end normally differ from the
            // current value. That difference is what loads the palette, runs the first render and
            // raises IrColorUpdata.
            colortype = -1;
            // Loads the file through the base class. The walk below reads the headdata and
            // imagebytes left by this call.
            base.OpenImage(path);

            // Any previous native handle is closed before the new one replaces it.
            if (fileHandle != 0)
                FPGAFuntionClass.FPGA_close(fileHandle);
            fileHandle = FPGAFuntionClass.FPGA_open(path);
            userLevel = 0;
            userSpan = 0;
            listADN.Clear();
            adTempList.Clear();

            // Each table entry is read at nowdatanum, which then advances past it. An entry header
            // running past the buffer ends the walk, while an out-of-range payload only skips that
            // entry.
            for (int i = 0; i < headdata.TypeNum; i++)
            {
                if (!InImage(nowdatanum, Marshal.SizeOf(typeof(IR160struct.Type_Data_t))))
                    break;

                IR160struct.Type_Data_t type = (IR160struct.Type_Data_t)BytesToStruct(imagebytes,
                                typeof(IR160struct.Type_Data_t), nowdatanum);//Type Data
                nowdatanum += Marshal.SizeOf(type);
                switch (type.type)
                {
                    case 0://IR Data
                        if (!InImage(type.pointer, Marshal.SizeOf(typeof(IR160struct.IR_Header_t))))
                            break;
                        IR_head = (IR160struct.IR_Header_t)BytesToStruct(imagebytes, typeof(IR160struct.IR_Header_t), type.pointer);//IR HEAD
                        // Header temperatures are stored as tenths of a degree with an offset of
                        // 100, so a stored 1250 becomes 1250/10 - 100 = 25.0.
                        levelSpanMaxTemp = IR_head.Max_Temp / 10f - 100;
                        levelSpanMinTemp = IR_head.Min_Temp / 10f - 100;
                        irStartIndex = type.pointer + 1792;
                        // Range codes: 0 gives -20 to 150, and 2 gives 0 to 800. Code 1 gives 0 to
                        // 800 when the header Flag text contains "H" in either case, and 0 to 400
                        // otherwise.
                        switch (IR_head.Temp_Range)
                        {

                            case 0x00:
                                maxRange = 150;
                                minRange = -20;
                                break;
                            case 0x01://自动
                                string model = byte2str(headdata.Flag);
                                if (model.ToUpper().Contains("H"))
                                {
                                    maxRange = 800;
                                    minRange = 0;
                                }
                                else
                                {
                                    maxRange = 400;
                                    minRange = 0;
                                }
                                break;
                            case 0x02:
                                maxRange = 800;
                                minRange = 0;
                                break;

                        }
                        break;
                    case 1://Sound
                        if (!InImage(type.pointer, type.length))
                            break;
                        audioFile = SoundFile(imagebytes, type.pointer, type.length);

                        break;
                    case 3://User Notes
                        if (!InImage(type.pointer, type.length))
                            break;
                        // Encoding.ASCII turns each byte above 127 into '?', so removing '?' drops
                        // those bytes along with any real question marks.
                        userstr = System.Text.Encoding.ASCII.GetString(imagebytes, type.pointer, type.length);
                        userstr = userstr.Replace("?", "");
                        break;
                    case 4://visiable Light
                        if (type.length > 0 && InImage(type.pointer, type.length))
                        {
                            // If decoding fails, visibleImage stays null and the open continues.
                            try
                            {
                                visibleImage = this.DealVisibleLightImage(imagebytes, type.pointer, type.length);
                            }
                            catch (Exception)
                            {
                            }

                        }
                        break;
                    case 6:
                        if (!InImage(type.pointer, type.length))
                            break;
                        userByres = CustomData(imagebytes, type.pointer, type.length);
                        break;
                    case 7:
                        if (!InImage(type.pointer, type.length))
                            break;
                        multimeter = CustomData(imagebytes, type.pointer, type.length);
                        break;
                    case 8:
                        if (!InImage(type.pointer, type.length))
                            break;
                        // The image is decoded and released; as for type 4, a decode error does not
                        // stop the open.
                        try
                        {
                            Bitmap tmp = this.DealVisibleLightImage(imagebytes, type.pointer, type.length);
                            tmp.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    case 9:
                        //yuv data
                        if (!InImage(type.pointer, type.length))
                            break;
                        var yuvdata = CustomData(imagebytes, type.pointer, type.length);
                        if (type.length > 0)
                        {
                            // Builds the visible image from raw YUV at the header's Image size.
                            // This replaces any image already set by a type 4 entry.
                            visibleImage = rawByteArray2RGBABitmap2(yuvdata, headdata.Image_Width, headdata.Image_Height);
                        }
                        break;
                    case 200://浮点测温数据
                        {
                            if (!InImage(type.pointer, type.length))
                                break;
                            var floatdata = CustomData(imagebytes, type.pointer, type.length);
                            var floats = new float[type.length / 4];
                            for (int j = 0; j < floats.Length; j++)
                            {
                                floats[j] = BitConverter.ToSingle(floatdata, j * 4);
                            }
                        }
                        break;
                    // Types 2 and 5 are recognised, but nothing is read from them. Unknown types
                    // fall through the switch unread.
                    case 2://Real Images
                        break;
                    case 5://apert FLIR
                        break;
                }
            }
            // Reads parameters from the new handle, so it must follow FPGA_open. Later temperature
            // reads convert with them.
            IrParaSetupAll();
            // Setting the header's palette runs RefreshBitmap. Its first pass reads the AD samples
            // into adList and records the extremes.
            ColorType = IR_head.Color;
            if (IrOpenEvent != null)
            {
                IrOpenEvent(this.fileHandle, this.filename);
            }
        }

        /// <summary>
        /// 获取万用表data
        /// </summary>
        /// <returns></returns>
        public byte[] getMultimeterData()
        {
            return multimeter;
        }

        /// <summary>
        /// True when count bytes starting at offset lie inside imagebytes. The long sum stops a
        /// large offset plus length from wrapping negative, as int.MaxValue + 10 would in int.
        /// </summary>
        private bool InImage(int offset, int count)
        {
            return imagebytes != null && offset >= 0 && count >= 0 && (long)offset + count <= imagebytes.Length;
        }

        /// <summary>
        /// 可见光图像实时转换
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Bitmap rawByteArray2RGBABitmap2(byte[] data, int width, int height)
        {
            Bitmap bitmap = null;
            try
            {
                int frameSize = width * height;
                bitmap = new Bitmap(width, height);


                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        int y = (0xff & ((int)data[j * width + i]));
                        // Example with width 4 and height 4: pixel (3, 2) reads Y at 2×4+3 = 11,
                        // and its pair at 16 + 1×4 + 2 = 22 and 23.
                        int u = (0xff & ((int)data[frameSize + (j >> 1) * width + (i & ~1) + 0]));
                        int v = (0xff & ((int)data[frameSize + (j >> 1) * width + (i & ~1) + 1]));
                        // Y is floored at 16, and each channel is clamped to 0-255 after the
                        // limited-range YUV-to-RGB formulas.
                        y = y < 16 ? 16 : y;
                        int r = (int)Math.Round(1.164f * (y - 16) + 1.596f * (v - 128));
                        int g = (int)Math.Round(1.164f * (y - 16) - 0.813f * (v - 128) - 0.391f * (u - 128));
                        int b = (int)Math.Round(1.164f * (y - 16) + 2.018f * (u - 128));

                        r = r < 0 ? 0 : (r > 255 ? 255 : r);
                        g = g < 0 ? 0 : (g > 255 ? 255 : g);
                        b = b < 0 ? 0 : (b > 255 ? 255 : b);
                        bitmap.SetPixel(i, j, Color.FromArgb(255, r, g, b));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, such as a buffer shorter than 1.5 × width × height bytes, is
                // logged. The bitmap is then returned as far as it was filled, or null if it was
                // never created.
                Console.WriteLine("可见光转换错误：" + ex.Message);

            }
            return bitmap;
        }




        /// <summary>
        /// 获取红外测温所有设置信息
        /// </summary>
        /// <returns></returns>
        public IR160struct._IR_Para_Setup IrParaSetupAll()
        {
            // Reads the current parameters from the native handle and caches them for getSpotTemp.
            irParaSetup = FPGAFuntionClass.getIRParaSetup(fileHandle);
            return irParaSetup;

        }
        /// <summary>
        /// 设置红外测温所有参数
        /// </summary>
        /// <param name="irParaSetup"></param>
        public void SetIrParaSetupAll(IR160struct._IR_Para_Setup irParaSetup)
        {
            this.irParaSetup = irParaSetup;
            // Clearing these caches makes AdTempList and the rectangle extremes recompute with the
            // new parameters on their next read. The bitmap itself is not redrawn here.
            adTempList.Clear();
            rectMaxtemp = -99999;
            rectMintemp = -99999;
            FPGAFuntionClass.setIRParaSetup(fileHandle, irParaSetup);
        }
        #endregion

        #region 等温线
        /// <summary>
        /// 增加等温线类数度
        /// </summary>
        /// <param name="obj"></param>
        public void AddEqualTemp(EqualTempObj obj)
        {
            if (obj != null)
            {
                // Index is set to the list position, which GetEqualTempObj and the update overload
                // look up by. A null argument is ignored.
                obj.Index = equalList.Count;
                equalList.Add(obj);
                UpataEqualTemp();
            }
        }
        /// <summary>
        /// 修改等温线类属性
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enable"></param>
        /// <param name="temp1"></param>
        /// <param name="temp2"></param>
        /// <param name="color"></param>
        /// <param name="mode"></param>
        public void UpataEqualTemp(int index, bool enable, float temp1, float temp2, Color color, EqualTempObj.EqualMode mode)
        {
            // An index at or past the end of the list is ignored without error.
            EqualTempObj equalTempObj = GetEqualTempObj(index);
            if (equalTempObj != null)
            {
                equalTempObj.Enable = enable;
                equalTempObj.Color = color;
                equalTempObj.Mode = mode;
                equalTempObj.Temp1 = temp1;
                equalTempObj.Temp2 = temp2;
                UpataEqualTemp();

            }
        }
        /// <summary>
        /// 实时更新等温线类中温度对应的AD，并更新图片
        /// </summary>
        public void UpataEqualTemp()
        {
            foreach (EqualTempObj ele in equalList)
            {
                if (IrEqualTempUpdata != null)
                    if (ele.isUpdata)
                        IrEqualTempUpdata(fileHandle, filename, ele);

            }
            // The redraw recomputes every isotherm's AD thresholds from Temp1 and Temp2 before
            // painting.
            RefreshBitmap();
        }
        /// <summary>
        /// 获取等温线类属性
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public EqualTempObj GetEqualTempObj(int index)
        {
            EqualTempObj equalTempObj = null;
            // Returns null when index is at or past the end of the list.
            if (equalList.Count > index)
                equalTempObj = equalList[index];
            return equalTempObj;
        }

        public int EqualTempObjCount
        {
            get
            {
                return equalList.Count;
            }
        }


        #endregion

        #region 设置图像状态
        public int ColorType
        {
            get
            {
                return colortype;
            }
            set
            {

                // Assigning the current value does nothing. A new value loads its palette, redraws
                // and raises IrColorUpdata, in that order.
                if (colortype != value || irImage == null)
                {
                    if (colortype != value)
                    {
                        colortype = value;
                        selectcolortpye = Colordata.getColorData(colortype);

                        RefreshBitmap();
                        if (IrColorUpdata != null)
                            IrColorUpdata(fileHandle, filename, value, selectcolortpye);//更新图像色彩板事件

                    }
                }
            }
        }
        public void SetLevel_Span(float minTemp, float maxTemp)
        {
            // A zero in either bound means "reset to the header's level and span", not a real
            // limit of 0 °C.
            if (minTemp == 0 || maxTemp == 0)
            {
                DefaultLevel_Span();
            }
            else
            {
                this.levelSpanMaxTemp = maxTemp;
                this.levelSpanMinTemp = minTemp;
                // Level is the AD of minTemp, and span is the AD difference. For example, minTemp
                // at AD 1200 and maxTemp at AD 3200 give level 1200 and span 2000.
                int maxAD = TempToAD(maxTemp);
                int minAD = TempToAD(minTemp);
                SetLevel_Span(minAD, maxAD - minAD);

                if (IrLevelSpanEvent != null)
                    IrLevelSpanEvent(fileHandle, filename, maxTemp, minTemp);

            }

        }
        /// <summary>
        /// Stores a raw AD level and span, then redraws. Passing (0, 0) makes RefreshBitmap fall
        /// back to the header values.
        /// </summary>
        private void SetLevel_Span(int level, int span)
        {
            this.userLevel = level;
            this.userSpan = span;

            RefreshBitmap();
        }


        /// <summary>
        /// Restores the header's temperature limits and lets renders use the header's FPGA level
        /// and span.
        /// </summary>
        public void DefaultLevel_Span()
        {
            levelSpanMaxTemp = IR_head.Max_Temp / 10f - 100;
            levelSpanMinTemp = IR_head.Min_Temp / 10f - 100;
            SetLevel_Span(0, 0);

            if (IrLevelSpanEvent != null)
                IrLevelSpanEvent(fileHandle, filename, levelSpanMaxTemp, levelSpanMinTemp);
        }

        public float LevelSpanMaxTemp
        {
            get
            {
                return levelSpanMaxTemp;
            }
        }
        public float LevelSpanMinTemp
        {
            get
            {
                return levelSpanMinTemp;
            }
        }
        #endregion
        #region 测温与设置取值
        public float RectMaxTemp
        {
            get
            {
                // Computed once per open or parameter change, from the highest AD recorded by the
                // first render.
                if (rectMaxtemp == -99999)
                    rectMaxtemp = getSpotTemp(rectMaxAD);

                if (rectMaxtemp < IR_head.Min_Temp / 10f - 100)
                {
                    rectMaxtemp = IR_head.Max_Temp / 10f - 100;
                }
                return rectMaxtemp;
            }

        }
        public float RectMinTemp
        {
            get
            {
                if (rectMintemp == -99999)
                    rectMintemp = getSpotTemp(rectMinAD);
                return rectMintemp;
            }
        }
        public float RectMidTemp
        {
            get
            {
                // Recomputed on every read at the IR frame centre, for example (80, 60) in a
                // 160×120 frame. It also updates RectMidTempPoint.
                rectMidtempPoint = new Point(headdata.IR_Width / 2, headdata.IR_Height / 2);
                rectMidtemp = getPointTemp(rectMidtempPoint);
                return rectMidtemp;
            }

        }
        public Point RectMaxTempPoint
        {
            get
            {
                return rectMaxtempPoint;
            }

        }
        public Point RectMinTempPoint
        {
            get
            {
                return rectMintempPoint;
            }

        }
        public Point RectMidTempPoint
        {
            get
            {
                return rectMidtempPoint;
            }

        }

        public void RefreshBitmap()
        {

            int level, span;
            // Both user values must be nonzero to be used. Otherwise the header's FPGA level and
            // span apply.
            if (userLevel != 0 && userSpan != 0)
            {
                level = userLevel;
                span = userSpan;
            }
            else
            {
                level = IR_head.FPGA_Level;
                span = IR_head.FPGA_Span;
            }
            AdToBmp(colortype, level, span);
        }

        /// <summary>
        /// 获取相应颜色板所对应的颜色,颜色值为0-255
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        public int TempToColorIndex(float temp)
        {

            int level = UserLevel;
            int span = UserSpan;
            // Falls back to the header's values only when level and span are both zero.
            if (level == 0 && span == 0)
            {
                level = IR_head.FPGA_Level;
                span = IR_head.FPGA_Span;
            }
            // Example: level 1000, span 2000 and a temperature at AD 2000 give (2000 - 1000) × 255
            // / 2000 = 127.5, truncated to 127. Results are clamped to 0-255.
            int colorIndex = (int)((TempToAD(temp) - level) * 255.0 / span);
            if (colorIndex >= ColorStatistics.Length)
                colorIndex = ColorStatistics.Length - 1;
            else if (colorIndex < 0)
                colorIndex = 0;
            return colorIndex;

        }
        #endregion
        #region Private mothed
        public ImageFormat SaveImageFormat { get => saveImageFormat; set => saveImageFormat = value; }

        /// <summary>
        /// Paints every IR pixel. On the first pass after OpenImage it also reads the AD samples
        /// from imagebytes into adList and records the extreme ADs and their positions.
        /// </summary>
        private void AdToBmp(int colortype, int level, int span)
        {
            // Converting the thresholds here keeps them in step with the current parameters on
            // every render.
            if (equalList != null && equalList.Count > 0)
            {
                foreach (EqualTempObj obj in equalList)
                {
                    obj.Temp1AD = TempToAD(obj.Temp1);
                    obj.Temp2AD = TempToAD(obj.Temp2);
                }
            }
            if (headdata.IR_Width > 0 && headdata.IR_Height > 0)
            {
                // The bitmap and its LockBitmap are created once per file and then redrawn in
                // place.
                if (irImage == null)
                {
                    irImage = new Bitmap(headdata.IR_Width, headdata.IR_Height);
                    lockBitmap = new LockBitmap(irImage);

                }
                lockBitmap.LockBits();
                // Without a palette (CloseImage clears it) the render falls back to palette 0. It is
                // set here directly, as setting ColorType would re-enter RefreshBitmap while the
                // bitmap is locked.
                if (selectcolortpye == null)
                    selectcolortpye = Colordata.getColorData(colortype = 0);

                int R_pixel = 0;    //Red
                int G_pixel = 0;    //Green
                int B_pixel = 0;    //Blue
                int beginIndex = irStartIndex;
                int imageIndex = 0;
                bool isColorStatistics = false;

                isColorStatistics = true;
                // Colour statistics start afresh on every render.
                colorStatisticsMaxNumber = 0;
                Array.Clear(colorStatistics, 0, colorStatistics.Length);
                bool cal_ADN = false;
                // The AD histogram is built only when empty, so it describes the first render
                // after an open or close.
                if (listADN.Count == 0)
                    cal_ADN = true;
                for (int y = 0; y < headdata.IR_Height; y++)
                {
                    for (int x = 0; x < headdata.IR_Width; x++)
                    {
                        UInt16 AD;
                        // Samples come from the file only while adList is shorter than the pixel
                        // index. Later renders take them from adList.
                        if (adList.Count <= imageIndex)
                        { //采集FPGA AD值到List中
                            // A sample starting past the end of the buffer ends the current row.
                            if (beginIndex >= 0 && beginIndex + 1 < imagebytes.Length)
                                AD = getShort(imagebytes, beginIndex);
                            else
                                break;
                            adList.Add(AD);
                            // 0xFFFF samples are kept in adList but left out of the extremes.
                            if (AD != UInt16.MaxValue)
                            {
                                if (AD > rectMaxAD)
                                {
                                    rectMaxAD = AD;
                                    rectMaxtempPoint.X = x;
                                    rectMaxtempPoint.Y = y;
                                }
                                if (AD < rectMinAD)
                                {
                                    rectMinAD = AD;
                                    rectMintempPoint.X = x;
                                    rectMintempPoint.Y = y;
                                }
                            }
                        }
                        else
                        {
                            AD = adList[imageIndex];
                        }
                        if (cal_ADN)
                            if (!listADN.ContainsKey(AD))
                                listADN.Add(AD, 1);
                            else
                                listADN[AD] += 1;
                        beginIndex += 2;
                        int colorIndex = 0;

                        // Maps AD onto 256 palette steps with rounding. With level 1000 and span
                        // 2000, AD 2000 gives 128.5, which becomes 128; AD 3000 gives 256.5, which
                        // becomes 256 and is clamped to 255.
                        colorIndex = (int)((AD - level) * 256.0 / span + 0.5);
                        if (colorIndex > 255)
                            colorIndex = 255;
                        if (colorIndex < 0)
                            colorIndex = 0;
                        //获取R G B
                        R_pixel = selectcolortpye[colorIndex, 0];
                        G_pixel = selectcolortpye[colorIndex, 1];
                        B_pixel = selectcolortpye[colorIndex, 2];
                        if (isColorStatistics)
                            cloorStatistics(colorIndex);
                        Color color = Color.FromArgb(R_pixel, G_pixel, B_pixel);
                        // Isotherms test the raw AD against their thresholds: Above uses Temp1,
                        // Less uses Temp2, and Between uses both, inclusive.
                        if (equalList != null && equalList.Count > 0)
                        {
                            foreach (EqualTempObj obj in equalList)
                            {
                                if (obj != null && obj.Enable)
                                {
                                    switch (obj.Mode)
                                    {
                                        case EqualTempObj.EqualMode.Above:
                                            if (AD >= obj.Temp1AD)
                                                color = AdjustBrightness(obj.Color, Color.FromArgb(255, R_pixel, G_pixel, B_pixel));
                                            break;
                                        case EqualTempObj.EqualMode.Less:
                                            if (AD <= obj.Temp2AD)
                                                color = AdjustBrightness(obj.Color, Color.FromArgb(255, R_pixel, G_pixel, B_pixel));
                                            break;
                                        case EqualTempObj.EqualMode.Between:
                                            if (AD >= obj.Temp1AD && AD <= obj.Temp2AD)
                                                color = AdjustBrightness(obj.Color, Color.FromArgb(255, R_pixel, G_pixel, B_pixel));
                                            break;
                                    }
                                }
                            }
                        }

                        lockBitmap.SetPixel(x, y, color);

                        imageIndex++;

                    }
                }
                lockBitmap.UnlockBits();
                if (IrBimapUpdata != null)
                    IrBimapUpdata(fileHandle, filename, irImage);

            }


        }

        /// <summary>
        /// Keeps the isotherm colour's RGB and sets its alpha from the palette colour's HSL
        /// brightness. White gives alpha 255 and black gives 0.
        /// </summary>
        private Color AdjustBrightness(Color c1, Color c2)
        {
            return Color.FromArgb((int)(255 * c2.GetBrightness()), c1);
        }
        /// <summary>
        /// Finds the highest, lowest and mean AD over the given points, then converts them with the
        /// explicit parameters.
        /// </summary>
        public IrRectDataObj getRectTemp(List<PointF> listpoint, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            if (listpoint != null)
            {
                // An emissivity of 0 falls back to the header value (stored as hundredths).
                if (emiss == 0f)
                    emiss = IR_head.Emiss / 100f;
                int maxAD = -900000;
                int minAD = 900000;
                PointF maxTempPoint = new PointF();
                PointF minTempPoint = new PointF();
                long allAD = 0;
                if (tempobj == null)
                    tempobj = new IrRectDataObj();
                // One IrRectDataObj is reused: each call clears and refills the same instance, so
                // a result kept from an earlier call changes too.
                tempobj.Clear();
                for (int i = 0; i < listpoint.Count; i++)
                {
                    PointF point = listpoint[i];
                    int x = (int)point.X;
                    int y = (int)point.Y;
                    // Each point is clamped into the frame before lookup. A pixel not yet present
                    // in adList counts as AD 0.
                    if (y >= headdata.IR_Height)
                        y = headdata.IR_Height - 1;
                    else if (y < 0)
                        y = 0;
                    if (x >= headdata.IR_Width)
                        x = headdata.IR_Width - 1;
                    else if (x < 0)
                        x = 0;
                    int index = y * headdata.IR_Width + x;
                    int AD = 0;
                    if (adList.Count > index)
                        AD = adList[index];
                    if (AD > maxAD)
                    {
                        maxAD = AD;
                        maxTempPoint = point;
                    }
                    if (AD < minAD)
                    {
                        minAD = AD;
                        minTempPoint = point;
                    }
                    allAD += AD;

                }
                // The mean is taken over AD values, truncated, and converted once, so AvgTemp is
                // the temperature of the mean AD.
                int avgAD = (int)((allAD * 1.0) / (listpoint.Count));

                // Without an open handle, the returned object keeps whatever values Clear left.
                if (fileHandle != 0)
                {
                    float maxTemp = getSpotTemp_para(maxAD, emiss, dist, offset, env, humid, reflec);
                    float minTemp = getSpotTemp_para(minAD, emiss, dist, offset, env, humid, reflec);
                    float avgTemp = getSpotTemp_para(avgAD, emiss, dist, offset, env, humid, reflec);
                    tempobj.MaxTemp = maxTemp;
                    tempobj.MinTemp = minTemp;
                    tempobj.AvgTemp = avgTemp;
                    tempobj.MaxTempPoint = maxTempPoint;
                    tempobj.MinTempPoint = minTempPoint;
                    tempobj.Dist = dist;
                    tempobj.Eess = emiss;

                }
                return tempobj;
            }
            else
            {
                return null;
            }



        }
        /// <summary>
        /// Pixel count per palette index 0-255 for the last render. colorStatisticsMaxNumber holds
        /// the largest bin, or -1 before a new file's first render.
        /// </summary>
        private int[] colorStatistics = new int[256];
        private int colorStatisticsMaxNumber = -1;
        public int[] ColorStatistics
        {
            get
            {
                return colorStatistics;
            }
        }
        public int ColorStatisticsMaxNumber
        {
            get
            {
                return colorStatisticsMaxNumber;
            }
        }
        public int[,] ColorArray
        {
            get
            {
                return selectcolortpye;
            }
        }
        private void cloorStatistics(int colorIndex)
        {
            int count = colorStatistics[colorIndex] + 1;
            colorStatistics[colorIndex] = count;

            if (count > colorStatisticsMaxNumber)
            {
                colorStatisticsMaxNumber = count;
            }

        }

        #endregion
        #region 温度计算
        /// <summary>
        /// Reads the pixel's AD through PointToAD and converts it with the stored parameters.
        /// Returns 0 without an open handle.
        /// </summary>
        public float getPointTemp(int x, int y)
        {
            float Temp_Cent = 0;
            if (adList != null)
            {
                int AD = PointToAD(x, y);
                if (fileHandle != 0)
                    Temp_Cent = getSpotTemp(AD);

            }
            return Temp_Cent;
        }
        /// <summary>
        /// Correction subtracted from every converted temperature. It returns 0, so the native
        /// result passes through unchanged.
        /// </summary>
        private float possTempRevise()
        {
            return 0;
        }
        /// <summary>
        /// Converts with the parameters cached at open, or those set by SetIrParaSetupAll.
        /// </summary>
        public float getSpotTemp(int ad)
        {
            return getSpotTemp_para(ad, irParaSetup.Emiss, irParaSetup.Dist, irParaSetup.Offset, irParaSetup.Env
                , irParaSetup.Humid, irParaSetup.Reflec);
        }

        public float getSpotTemp_para(Point point, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            return getSpotTemp_para(point.X, point.Y, emiss, dist, offset, env, humid, reflec);
        }
        public float getSpotTemp_para(int x, int y, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            float Temp_Cent = 0;
            if (adList != null)
            {
                int AD = PointToAD(x, y);
                Temp_Cent = getSpotTemp_para(AD, emiss, dist, offset, env, humid, reflec);
            }
            return Temp_Cent;
        }
        public float getSpotTemp_para(int ad, float emiss, float dist, float offset, float env, float humid, float reflec)
        {

            float Temp_Cent = 0;
            if (fileHandle != 0)
                Temp_Cent = FPGAFuntionClass.getSpotTemp_para(fileHandle, ad, emiss, dist, offset, env, humid, reflec);

            return Temp_Cent - possTempRevise();
        }
        public float getPointTemp(Point point)
        {
            return getPointTemp(point.X, point.Y);
        }
        /// <summary>
        /// The native library does the reverse conversion for the open handle. Level/span settings
        /// and isotherm thresholds are built on it.
        /// </summary>
        public int TempToAD(float temp)
        {
            return FPGAFuntionClass.getAD(fileHandle, temp);
        }
        #endregion

        #region point to ad
        public int PointToAD(int x, int y)
        {
            // Clamping acts on the linear index, not on each axis. With width 160, (170, 0) gives
            // index 170, which is pixel (10, 1); only indexes outside the frame go to its first or
            // last pixel.
            int index = y * headdata.IR_Width + x;

            if (index >= (headdata.IR_Width * headdata.IR_Height))
            {
                index = (headdata.IR_Width * headdata.IR_Height - 1);
            }
            else if (index < 0)
            {
                index = 0;
            }

            // Returns 0 before the first render has filled adList.
            if (index < adList.Count)
                return adList[index];
            else
                return 0;

        }
        public int PointToAD(Point point)
        {
            return PointToAD(point.X, point.Y);
        }
        #endregion
        #region 保存图片
        /// <summary>
        /// 保存红外图片为jpg，由于保存格式转换，会使图片变形和偏差
        /// </summary>
        /// <param name="_fileName"></param>
        /// <param name="bmp">默认为IR图，或者可见光图片</param>
        /// <param name="userBytes"></param>
        /// <param name="imagetype"></param>

        public int SaveAs(string _fileName, Bitmap bmp, byte[] userBytes, int imagetype)//imageMode 图片显示比例 比例 0 1:1, 1 1:3, 2 3:1,3 主体红外，可见比为1:3
        {
            // Holds the native save result. It stays 0 when there is nothing to save or the save
            // throws.
            int iresult = 0;
            // With no bitmap given, the IR image is saved using the IR view's sizing rule.
            if (bmp == null)
            {
                bmp = irImage;
                imagetype = 0;
            }
            if (bmp != null)
            {

                int currentWidth, currentHeight;
                // Types 0 and 3 use the header's JPEG size when both values are set and not
                // 0xFFFF. Otherwise they use the Image size, shrunk to keep the IR aspect ratio.
                if (imagetype == 0 || imagetype == 3)
                {
                    if (headdata.SaveAs_JPEG_Width != 0 && headdata.SaveAs_JPEG_Height != 0 && headdata.SaveAs_JPEG_Width != UInt16.MaxValue && headdata.SaveAs_JPEG_Height != UInt16.MaxValue)
                    {
                        currentWidth = headdata.SaveAs_JPEG_Width;
                        currentHeight = headdata.SaveAs_JPEG_Height;
                    }
                    else
                    {
                        currentWidth = headdata.Image_Width;
                        currentHeight = headdata.Image_Height;
                        double scalew = currentWidth * 1.0 / headdata.IR_Width;
                        double scaleh = currentHeight * 1.0 / headdata.IR_Height;
                        // Example: Image 240×240 with IR 160×120 gives scales 1.5 and 2, so the
                        // result is 160×1.5 by 120×1.5 = 240×180.
                        if (scalew != scaleh)
                        {
                            double scale = Math.Min(scalew, scaleh);
                            currentWidth = (int)(headdata.IR_Width * scale);
                            currentHeight = (int)(headdata.IR_Height * scale);
                        }
                        // An 80×80 result is enlarged eightfold to 640×640, and a 32×31 IR frame
                        // is saved at 20 times its size, 640×620.
                        if (currentWidth == 80 && currentHeight == 80)
                        {
                            currentWidth = currentWidth * 8;
                            currentHeight = currentHeight * 8;

                        }
                        else if (headdata.IR_Width == 32 && headdata.IR_Height == 31)
                        {
                            currentWidth = headdata.IR_Width * 20;
                            currentHeight = headdata.IR_Height * 20;
                        }
                    }
                }
                else
                {
                    // Other types take the visible image's size.
                    currentWidth = visibleImage.Width;
                    currentHeight = visibleImage.Height;
                }

                // Widths under 200 are tripled, for example 160×120 becomes 480×360.
                if (currentWidth < 200)
                {
                    currentWidth = currentWidth * 3;
                    currentHeight = currentHeight * 3;
                }



                // bmp now refers to a resized copy, which is the one disposed at the end. The
                // caller's bitmap and irImage stay alive.
                bmp = new Bitmap(bmp, currentWidth, currentHeight);

                //将图片保存为缓冲流形式
                byte[] bytes = Bitmap2Bytes(bmp);
                if (bytes.Length != 0)
                {
                    string resfilename = _fileName;
                    // A read-only target has that attribute removed first. A failure here is only
                    // logged.
                    if (File.Exists(_fileName))
                    {
                        //（2）去除只读属性
                        try
                        {
                            FileAttributes attributes = File.GetAttributes(_fileName);
                            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(_fileName, FileAttributes.Normal);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("去除只读属性失败：" + ex.Message);
                        }
                    }
                    try
                    {
                        // Hands the JPEG bytes, the user bytes (or an empty array) and the handle
                        // to the native saveas. An exception is logged and leaves the result 0.
                        if (userBytes != null)
                        {
                            iresult = FPGAFuntionClass.saveas(this.fileHandle, resfilename, bytes, bytes.Length, userBytes, userBytes.Length);
                        }
                        else
                            iresult = FPGAFuntionClass.saveas(fileHandle, resfilename, bytes, bytes.Length, new byte[0], 0);                 //常用用法
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("接口保存文件错误：" + ex.Message);
                    }
                    // The companion copy is made only when the save succeeded and the name has an
                    // extension dot (a name without one would be its own companion).
                    if (iresult != 0 && File.Exists(resfilename) && resfilename.LastIndexOf(".") > resfilename.LastIndexOf("\\"))
                    {
                        //（4）再保存成功后，再将后缀为jpg的图片保存为后缀为hir的图片，与后缀为hir的图片合并（文件名要相同）
                        //将保存成功的文件修改为多媒体格式
                        //1、去除只读属性
                        try
                        {
                            FileAttributes attributes = File.GetAttributes(resfilename);
                            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(resfilename, FileAttributes.Normal);
                            }

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("保存去除只读属性失败：" + ex.Message);
                        }

                        // After saving, a copy is written with the opposite extension (hir to jpg
                        // or jpg to hir) beside the file, replacing any existing copy. For other
                        // extensions the copy's name keeps no extension.
                        string filetype = resfilename.Substring(resfilename.LastIndexOf(".") + 1);
                        // Example: dir\a.jpg gives path dir\ and name a, so the companion is
                        // dir\a.hir. For dir\a.png the companion is dir\a, with no extension.
                        int index = resfilename.LastIndexOf("\\") + 1;
                        string path = resfilename.Substring(0, index);
                        string name = resfilename.Substring(index, resfilename.LastIndexOf(".") - index);
                        if (filetype.ToLower() == "hir")
                        {
                            name = name + ".jpg";
                        }
                        else if (filetype.ToLower() == "jpg")
                        {
                            name = name + ".hir";
                        }
                        string companionFileName = path + name;
                        try
                        {
                            if (File.Exists(companionFileName))
                            {
                                //2.1、去除只读属性
                                try
                                {
                                    FileAttributes attributes = File.GetAttributes(companionFileName);
                                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                    {
                                        File.SetAttributes(companionFileName, FileAttributes.Normal);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("更改扩展文件只读属性错误：" + ex.Message);
                                }


                                // An existing companion is deleted first, because File.Copy
                                // without the overwrite flag fails when the target exists.
                                File.Delete(companionFileName);
                            }

                            File.Copy(resfilename, companionFileName);
                        }

                        catch (Exception ex)
                        {
                            Console.WriteLine("删除或复制扩展文件错误：" + ex.Message);
                        }
                    }
                }
                bmp.Dispose();
            }
            return iresult;
        }

        #endregion
        #region 资源释放
        /// <summary>
        /// 关闭文件
        /// </summary>

        public int CloseImage()
        {
            // Returns -1 when no handle is open, and otherwise the native close result. The
            // per-file buffers are cleared either way.
            int iRet = -1;
            if (fileHandle != 0)
            {
                iRet = FPGAFuntionClass.FPGA_close(fileHandle);
                fileHandle = 0;
                if (irImage != null) irImage.Dispose();
                if (visibleImage != null) visibleImage.Dispose();
                irImage = null;
                visibleImage = null;
            }
            adList.Clear();
            audioFile = null;
            userByres = null;
            // With the palette cleared, the next render falls back to palette 0 unless ColorType
            // is set again.
            selectcolortpye = null;
            listADN.Clear();
            adTempList.Clear();
            multimeter = null;
            return iRet;
        }

        /// <summary>
        /// 图片转缓冲流
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        private byte[] Bitmap2Bytes(Bitmap bmp)
        {
            // Encodes as JPEG into memory. SaveAs skips saving when the result is empty.
            MemoryStream ms = new MemoryStream();
            bmp.Save(ms, ImageFormat.Jpeg);
            byte[] byteImage = ms.ToArray();
            ms.Close();
            return byteImage;
        }
        #endregion
    }
}
