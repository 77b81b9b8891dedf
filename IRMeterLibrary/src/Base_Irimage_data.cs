/*
 * Loads a whole infrared image file into memory and parses its header. The header's offset is read
 * from the file's last four bytes. The header is then read from that offset and patched with
 * default blend zoom factors for a few sensor sizes. After that, nowdatanum points just past the
 * header, and the protected helpers copy later sections (sound, visible-light JPEG/bitmap, custom
 * bytes) out of imagebytes by offset and length.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
namespace IRMeterLibrary
{
    /// <summary>
    /// 
    /// 读取并保存图片数据的类
    /// 
    /// </summary>
    public class Base_Irimage_data
    {
        protected String filename;		// 图片名称，不包含路径

        protected byte[] imagebytes;	//文件
        /// <summary>
        /// Byte offset into imagebytes: first the header's start, then the first byte after the
        /// header.
        /// </summary>
        protected int nowdatanum;		//记录解析后的位置
        protected IR160struct.File_Para_t headdata;	//文件头参数
        protected String filePath;		//路径

        public void OpenImage(String path)
        {
            filePath = path;

            // With no backslash, LastIndexOf gives -1, so the whole path is kept as the name.
            filename = path.Substring(path.LastIndexOf("\\") + 1);
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            imagebytes = new byte[fs.Length];
            fs.Read(imagebytes, 0, imagebytes.Length);
            fs.Close();
            fs.Dispose();
            //读最后的4位 读取存储的结构体的实际长度
            int fileLength = imagebytes.Length;
            // A file shorter than four bytes throws IndexOutOfRangeException here.
            byte[] lenbytes = new byte[4] { imagebytes[fileLength - 4], imagebytes[fileLength - 3], imagebytes[fileLength - 2], imagebytes[fileLength - 1] };
            //获取长度
            nowdatanum = System.BitConverter.ToInt32(lenbytes, 0);
            // The header must be read before possOldIRFile, which patches headdata's zoom fields.
            headdata = (IR160struct.File_Para_t)this.BytesToStruct(imagebytes, typeof(IR160struct.File_Para_t), nowdatanum);
            //看看是否是老版红外文件
            possOldIRFile();

            // Moves nowdatanum past the header. For example, with a trailer offset of 1000 and a
            // 200-byte marshaled header, nowdatanum becomes 1200.
            nowdatanum += Marshal.SizeOf(headdata);

        }


        /// <summary>
        /// 当前图片的文件路径[包括名称]
        /// </summary>
        public String FilePath
        {
            get { return filePath; }
        }
        /// <summary>
        /// 文件名
        /// </summary>
        public String FileName
        {
            get { return filename; }
        }
        /// <summary>
        /// 文件头参数
        /// </summary>
        /// 
        public IR160struct.File_Para_t FilePara
        {
            get { return headdata; }
        }
        //文件类型
        public IRObject.ReadType ReadFileType { get { return filetype; } set { this.filetype = value; } }
        /// <summary>
        /// Files are treated as Hir unless a caller sets ReadFileType.
        /// </summary>
        protected IRObject.ReadType filetype = IRObject.ReadType.Hir;  //文件类型

        /**
         * 字节码转结构体
         */
        protected object BytesToStruct(byte[] bytes, Type strcutType, int startnum)
        {
            // Copies exactly the struct's marshaled size starting at startnum. If fewer bytes
            // remain, Marshal.Copy throws, and the finally block still frees the unmanaged buffer.
            int size = Marshal.SizeOf(strcutType);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, startnum, buffer, size);
                return Marshal.PtrToStructure(buffer, strcutType);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

        }

        /**
         * 提取录音数据
         */
        protected byte[] SoundFile(byte[] imagbyte, int startnum, int length)
        {
            // Returns an independent copy of imagbyte[startnum .. startnum+length).
            byte[] sounddata = new byte[length];
            Array.Copy(imagbyte, startnum, sounddata, 0, sounddata.Length);
            return sounddata;
        }

        /**
        * 识别可见光图片
        */
        protected Bitmap DealVisibleLightImage(byte[] imagbyte, int startnum, int length)
        {
            byte[] viewimagedata = new byte[length];
            Array.Copy(imagbyte, startnum, viewimagedata, 0, viewimagedata.Length);
            // A Bitmap built from a stream needs that stream open for as long as the bitmap is
            // used, so it is not closed here.
            MemoryStream stream = new MemoryStream(viewimagedata);
            return new Bitmap(stream);//解析的可见光图片
        }
        protected byte[] CustomData(byte[] imagbyte, int startnum, int length)
        {
            byte[] customdata = new byte[length];
            Array.Copy(imagbyte, startnum, customdata, 0, length);
            return customdata;
        }



        /// <summary>
        /// 字节数组转成ushort
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="startindex"></param>
        /// <returns></returns>
        protected ushort getShort(byte[] bytes, int startindex)
        {
            // Reads two bytes at startindex in machine byte order.
            return BitConverter.ToUInt16(bytes, startindex);

        }

        /// <summary>
        /// 是否图像融合
        /// </summary>
        public bool isMerge
        {
            get
            {
                // A zoom factor of 0 or 0xFFFF counts as unset, so blending is reported only when
                // both factors hold a real value.
                if (headdata.Mix_IR_Zoom == 0 || headdata.Mix_Visible_Zoom == 0 || headdata.Mix_IR_Zoom == UInt16.MaxValue || headdata.Mix_Visible_Zoom == UInt16.MaxValue)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// 查看是否老版的红外原始文件，老版本混合的放缩因子不正确
        /// </summary>
        private void possOldIRFile()
        {
            // Only unset factors are replaced. For any sensor size other than 160x120, 384x288 or
            // 80x80, they stay unset and isMerge stays false.
            if (headdata.Mix_IR_Zoom == 0 || headdata.Mix_Visible_Zoom == 0 || headdata.Mix_IR_Zoom == UInt16.MaxValue || headdata.Mix_Visible_Zoom == UInt16.MaxValue)
            {
                if (headdata.IR_Width == 160 && headdata.IR_Height == 120)
                {
                    headdata.Mix_IR_Zoom = 400;
                    headdata.Mix_Visible_Zoom = 146;
                }
                else if (headdata.IR_Width == 384 && headdata.IR_Height == 288)
                {
                    headdata.Mix_IR_Zoom = 200;
                    headdata.Mix_Visible_Zoom = 220;
                }
                else if (headdata.IR_Width == 80 && headdata.IR_Height == 80)
                {
                    headdata.Mix_IR_Zoom = 800;
                    headdata.Mix_Visible_Zoom = 125;
                }

            }
        }
        /// <summary>
        /// 更具距离修正融合参数
        /// </summary>
        /// <param name="dist"></param>
        protected void updataMixParm(int dist)
        {
            // Acts only while the zoom factors are still unset. Any other dist value, or any other
            // sensor size, leaves headdata unchanged.
            if (!isMerge)
            {
                if (headdata.IR_Width == 160 && headdata.IR_Height == 120)
                {
                    switch (dist)
                    {
                        case 200:
                            // Integer division gives 4.
                            headdata.Mix_IR_Zoom = 400 / 100;
                            headdata.Mix_Visible_Zoom = 120;
                            break;
                    }
                }
                else if (headdata.IR_Width == 384 && headdata.IR_Height == 288)
                {
                    switch (dist)
                    {
                        case 200:
                            // Integer division gives 4.
                            headdata.Mix_IR_Zoom = 200 / 50;
                            headdata.Mix_Visible_Zoom = 120;
                            break;
                    }
                }
            }
        }

        public string byte2str(byte[] bytes)
        {
            // ASCII decoding turns every byte above 127 into '?'. Those marks and all NUL padding
            // are then stripped, so only plain ASCII text is left.
            String str = System.Text.Encoding.ASCII.GetString(bytes);
            str = str.Replace("?", "").Replace("\0", "");
            return str;
        }




    }
}
