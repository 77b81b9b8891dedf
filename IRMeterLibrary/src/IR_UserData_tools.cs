/*
 * Converts point, line, rectangle and point-to-point objects to and from one byte block.
 * UserObjToBytes writes a 4-byte length, the basic struct, one 16-byte IR_User_Struct header per
 * non-empty list, then each list's items. BytesToUserObj walks the same layout through the basic
 * struct's pointer and each header's pointer, range-checking every read. Both rely on marshaling
 * in sequential layout and machine byte order, so struct field order defines the format.
 */
using IRMeterLibrary.IRObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IRMeterLibrary
{
    public class IR_UserData_tools
    {
        /// <summary>
        /// 將物件轉換為 Bytes
        /// </summary>
        /// <param name="userdata"></param>
        /// <returns></returns>
        public static byte[] UserObjToBytes(ReadUserIRObject userdata)
        {
            // A null userdata throws NullReferenceException here, while null lists inside it are
            // accepted by the overload.
            return UserObjToBytes(userdata.PointListData, userdata.LineListData, userdata.RectListData, userdata.PointToPointListData, userdata.IRBaseData);
        }

        /// <summary>
        /// -----------------新版------------------
        /// 將物件轉換為IR標準UserData
        /// </summary>
        /// <param name="pointObjList">點陣列</param>
        /// <param name="lineObjList">線陣列</param>
        /// <param name="rectObjList">框陣列</param>
        /// <param name="userbasic">基本資料</param>
        /// <returns></returns>
        public static byte[] UserObjToBytes(List<IR_Point_Struct> pointObjList, List<IR_Line_Struct> lineObjList, List<IR_Rect_Struct> rectObjList, List<IR_PointToPoint_Struct> PtoPObjList, IR_UserBasic_Struct userbasic)
        {
            List<byte> _UserBytes = new List<byte>();
            // Marshal size of IR_UserBasic_Struct, 44 bytes in its default sequential layout; it
            // goes first as a length prefix, which the reader uses to bound its copy of the basic
            // struct.
            int _UserBasicsize = IR_UserData_tools.StructSize(userbasic.GetType());
            _UserBytes.AddRange(BitConverter.GetBytes(_UserBasicsize));
            int _count = 0;
            IR_User_Struct _ir_User_point = new IR_User_Struct();
            IR_User_Struct _ir_User_line = new IR_User_Struct();
            IR_User_Struct _ir_User_rect = new IR_User_Struct();
            IR_User_Struct _ir_User_PtoP = new IR_User_Struct();

            // startpoint begins at the first header's offset (4-byte prefix plus the 44-byte
            // struct, 48), and each present type adds a 16-byte header, ending where item data
            // starts; with points and rects present, 48 + 16 + 16 = 80.
            int startpoint = _UserBasicsize + 4;
            if ((pointObjList != null) && (pointObjList.Count > 0))
            {
                _count++;
                _ir_User_point.Type = 0;
                // The cast keeps only the low 8 bits, so a list of 256 items records a count of 0
                // while all its items are still written.
                _ir_User_point.Count = (byte)pointObjList.Count;
                // Taken from the first element; it becomes the stride the reader uses, e.g. 40
                // bytes for a point and 60 for a line, rect or point-to-point.
                _ir_User_point.Size = IR_UserData_tools.StructSize(pointObjList[0].GetType());
                startpoint += IR_UserData_tools.StructSize(_ir_User_point.GetType());
            }
            if ((lineObjList != null) && (lineObjList.Count > 0))
            {
                _count++;
                _ir_User_line.Type = 1;
                _ir_User_line.Count = (byte)lineObjList.Count;
                _ir_User_line.Size = IR_UserData_tools.StructSize(lineObjList[0].GetType());
                startpoint += IR_UserData_tools.StructSize(_ir_User_line.GetType());
            }
            if ((rectObjList != null) && (rectObjList.Count > 0))
            {
                _count++;
                _ir_User_rect.Type = 2;
                _ir_User_rect.Count = (byte)rectObjList.Count;
                _ir_User_rect.Size = IR_UserData_tools.StructSize(rectObjList[0].GetType());
                startpoint += IR_UserData_tools.StructSize(_ir_User_rect.GetType());
            }
            if ((PtoPObjList != null) && (PtoPObjList.Count > 0))
            {
                _count++;
                _ir_User_PtoP.Type = 3;
                _ir_User_PtoP.Count = (byte)PtoPObjList.Count;
                _ir_User_PtoP.Size = IR_UserData_tools.StructSize(PtoPObjList[0].GetType());
                startpoint += IR_UserData_tools.StructSize(_ir_User_PtoP.GetType());
            }
            // userbasic is a by-value copy, so setting Count and pointer leaves the caller's
            // struct unchanged; pointer holds the basic size, and the reader adds the 4-byte
            // prefix to it to find the first header.
            userbasic.Count = _count;
            userbasic.pointer = _UserBasicsize;
            _UserBytes.AddRange(StructToBytes(userbasic));

            // Items are serialized before the headers are written so each header's pointer can
            // advance by the real byte count of the block before it.
            List<byte> _pointByte = new List<byte>();
            List<byte> _lineByte = new List<byte>();
            List<byte> _rectByte = new List<byte>();
            List<byte> _PtoPByte = new List<byte>();
            if ((pointObjList != null) && (pointObjList.Count > 0))
            {
                foreach (IR_Point_Struct item in pointObjList)
                {
                    _pointByte.AddRange(StructToBytes(item));
                }
            }
            if ((lineObjList != null) && (lineObjList.Count > 0))
            {
                foreach (IR_Line_Struct item in lineObjList)
                {
                    _lineByte.AddRange(StructToBytes(item));
                }
            }
            if ((rectObjList != null) && (rectObjList.Count > 0))
            {
                foreach (IR_Rect_Struct item in rectObjList)
                {
                    _rectByte.AddRange(StructToBytes(item));
                }
            }
            if ((PtoPObjList != null) && (PtoPObjList.Count > 0))
            {
                foreach (IR_PointToPoint_Struct item in PtoPObjList)
                {
                    _PtoPByte.AddRange(StructToBytes(item));
                }
            }

            // Headers must be written in the same type order as the data blocks appended after
            // them, because startpoint adds block sizes in this order; changing one sequence
            // without the other shifts every later pointer. With 2 points and 1 rect, the point
            // block starts at 80 and the rect block at 80 + 2*40 = 160, for 220 bytes in all.
            if ((pointObjList != null) && (pointObjList.Count > 0))
            {
                // Header pointers are offsets from the start of the returned array, prefix
                // included, and the reader uses them without adding 4.
                _ir_User_point.pointer = startpoint;
                _UserBytes.AddRange(StructToBytes(_ir_User_point));
                startpoint += _pointByte.Count;
            }
            if ((lineObjList != null) && (lineObjList.Count > 0))
            {
                _ir_User_line.pointer = startpoint;
                _UserBytes.AddRange(StructToBytes(_ir_User_line));
                startpoint += _lineByte.Count;
            }
            if ((rectObjList != null) && (rectObjList.Count > 0))
            {
                _ir_User_rect.pointer = startpoint;
                _UserBytes.AddRange(StructToBytes(_ir_User_rect));
                startpoint += _rectByte.Count;
            }
            if ((PtoPObjList != null) && (PtoPObjList.Count > 0))
            {
                _ir_User_PtoP.pointer = startpoint;
                _UserBytes.AddRange(StructToBytes(_ir_User_PtoP));
                startpoint += _PtoPByte.Count;
            }
            _UserBytes.AddRange(_pointByte);
            _UserBytes.AddRange(_lineByte);
            _UserBytes.AddRange(_rectByte);
            _UserBytes.AddRange(_PtoPByte);

            return _UserBytes.ToArray();
        }

      
        /// <summary>
        /// 將Byte 轉換為物件
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static ReadUserIRObject BytesToUserObj(byte[] bytes)
        {
            // Returned as null when bytes is null or holds 4 bytes or fewer; any failed range
            // check below also returns null, so a caller never gets a partly read result.
            ReadUserIRObject _userInfo = null;
            if ((bytes != null) && (bytes.Length > 4))
            {
                int startindex = 4;
                // Stored length of the basic struct. BytesToStruct copies at most this many bytes
                // into a zeroed buffer of the current size: with 40 stored bytes, ShowDataType and
                // Reserved read as 0, and stored bytes beyond 44 are ignored.
                int baseLenth = BitConverter.ToInt32(bytes, 0);
                if (!IsInRange(bytes, startindex, baseLenth))
                    return null;
                IR_UserBasic_Struct _ir_userbasic = new IR_UserBasic_Struct();
                _ir_userbasic = (IR_UserBasic_Struct)BytesToStruct(bytes, _ir_userbasic.GetType(), startindex, baseLenth);

                List<IR_Line_Struct> _userline = new List<IR_Line_Struct>();
                List<IR_Point_Struct> _userPoint = new List<IR_Point_Struct>();
                List<IR_Rect_Struct> _userRect = new List<IR_Rect_Struct>();
                List<IR_PointToPoint_Struct> _userPtoP = new List<IR_PointToPoint_Struct>();
                // Count comes from the data; zero or a negative value runs no iterations and
                // yields empty lists.
                for (int i = 0; i < _ir_userbasic.Count; i++)
                {

                    IR_User_Struct _ir_user = new IR_User_Struct();
                    int headerSize = StructSize(_ir_user.GetType());
                    // Headers sit back to back at pointer + 4 + i*16 (48, 64, ... for data from
                    // UserObjToBytes); the sum is taken in long so large stored values cannot wrap
                    // before the range check, and the int cast below happens only after it passes.
                    long headerIndex = (long)_ir_userbasic.pointer + startindex + ((long)i * headerSize);
                    if (!IsInRange(bytes, headerIndex, headerSize))
                        return null;
                    _ir_user = (IR_User_Struct)BytesToStruct(bytes, _ir_user.GetType(), (int)headerIndex);

                    // Types other than 0 to 3 fall through the switch and are skipped; a type that
                    // appears in two headers appends both runs to the same list.
                    switch (_ir_user.Type)
                    {
                        case 0://點
                            for (int pitem = 0; pitem < _ir_user.Count; pitem++)
                            {
                                IR_Point_Struct tmpData = new IR_Point_Struct();
                                // Items use the stride stored in the header, not the current
                                // struct size; a Size of 0 passes the range check and adds Count
                                // all-zero items, while a negative Size fails it.
                                long itemIndex = (long)_ir_user.pointer + ((long)pitem * _ir_user.Size);
                                if (!IsInRange(bytes, itemIndex, _ir_user.Size))
                                    return null;
                                // Passing Size as the copy length lets a stride smaller than the
                                // struct fill the leading fields and leave the rest zero, and a
                                // larger stride drop its extra bytes.
                                tmpData = (IR_Point_Struct)BytesToStruct(bytes, tmpData.GetType(), (int)itemIndex, _ir_user.Size);
                                _userPoint.Add(tmpData);
                            }
                            break;
                        case 1://線
                            for (int pitem = 0; pitem < _ir_user.Count; pitem++)
                            {
                                IR_Line_Struct tmpData = new IR_Line_Struct();
                                long itemIndex = (long)_ir_user.pointer + ((long)pitem * _ir_user.Size);
                                if (!IsInRange(bytes, itemIndex, _ir_user.Size))
                                    return null;
                                tmpData = (IR_Line_Struct)BytesToStruct(bytes, tmpData.GetType(), (int)itemIndex, _ir_user.Size);
                                _userline.Add(tmpData);
                            }
                            break;
                        case 2://框
                            for (int pitem = 0; pitem < _ir_user.Count; pitem++)
                            {
                                IR_Rect_Struct tmpData = new IR_Rect_Struct();
                                long itemIndex = (long)_ir_user.pointer + ((long)pitem * _ir_user.Size);
                                if (!IsInRange(bytes, itemIndex, _ir_user.Size))
                                    return null;
                                tmpData = (IR_Rect_Struct)BytesToStruct(bytes, tmpData.GetType(), (int)itemIndex, _ir_user.Size);
                                _userRect.Add(tmpData);
                            }
                            break;
                        case 3://兩點測距
                            for (int pitem = 0; pitem < _ir_user.Count; pitem++)
                            {
                                IR_PointToPoint_Struct tmpData = new IR_PointToPoint_Struct();
                                long itemIndex = (long)_ir_user.pointer + ((long)pitem * _ir_user.Size);
                                if (!IsInRange(bytes, itemIndex, _ir_user.Size))
                                    return null;
                                tmpData = (IR_PointToPoint_Struct)BytesToStruct(bytes, tmpData.GetType(), (int)itemIndex, _ir_user.Size);
                                _userPtoP.Add(tmpData);
                            }
                            break;
                    }
                }
                _userInfo = new ReadUserIRObject();
                _userInfo.IRBaseData = _ir_userbasic;
                _userInfo.PointListData = _userPoint;
                _userInfo.LineListData = _userline;
                _userInfo.RectListData = _userRect;
                _userInfo.PointToPointListData = _userPtoP;
            }

            return _userInfo;
        }

        /// <summary>
        /// 位元組暫存器轉結構體
        /// </summary>
        /// <param name="bytes">位元陣列</param>
        /// <param name="strcutType">結構型別</param>
        /// <param name="index">起始位址</param>
        /// <param name="length">轉換長度</param>
        /// <returns>轉換後的結構</returns>
        static object BytesToStruct(Byte[] bytes, Type strcutType, int index, int length)
        {
            // Callers range-check index and length first; the buffer is the marshal size of the
            // type and starts zeroed, so only the copied prefix carries data.
            int size = StructSize(strcutType);
            byte[] buffer = new byte[size];
            Array.Copy(bytes, index, buffer, 0, Math.Min(length, size));
            return BytesToStruct(buffer, strcutType, 0);
        }

        /// <summary>
        /// 檢查區段是否位於陣列範圍內
        /// </summary>
        static bool IsInRange(byte[] bytes, long index, long length)
        {
            // Sums in long, so index + length cannot overflow as it could in int; a zero length at
            // index == bytes.Length passes.
            return index >= 0 && length >= 0 && index + length <= bytes.Length;
        }



        /// <summary>
        /// 取得結構長度
        /// </summary>
        /// <param name="strcutType"></param>
        /// <returns></returns>
        static int StructSize(Type strcutType)
        {
            return System.Runtime.InteropServices.Marshal.SizeOf(strcutType);
        }

        /// <summary>
        /// 位元組暫存器轉結構體
        /// </summary>
        /// <param name="bytes">位元陣列</param>
        /// <param name="strcutType">結構型別</param>
        /// <param name="startnum">起始位址</param>
        /// <returns>轉換後的結構</returns>
        static object BytesToStruct(Byte[] bytes, Type strcutType, int startnum)
        {
            Int32 size = System.Runtime.InteropServices.Marshal.SizeOf(strcutType);
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            try
            {
                // Copies exactly size bytes from startnum and throws if fewer remain in bytes,
                // which is why BytesToUserObj checks the range before calling.
                System.Runtime.InteropServices.Marshal.Copy(bytes, startnum, buffer, size);
                return System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, strcutType);
            }
            finally
            {
                // Frees the unmanaged buffer even when the copy or PtrToStructure throws.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// 結構體轉位元組陣列
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        static byte[] StructToBytes(Object obj)
        {
            Int32 size = System.Runtime.InteropServices.Marshal.SizeOf(obj);
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            // fDeleteOld is false because the block is freshly allocated and holds no earlier
            // structure to release.
            System.Runtime.InteropServices.Marshal.StructureToPtr(obj, buffer, false);
            Byte[] bytes = new Byte[size];
            // The bytes keep the marshaled layout in machine byte order, the same order
            // BitConverter uses for the length prefix.
            System.Runtime.InteropServices.Marshal.Copy(buffer, bytes, 0, size);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            return bytes;
        }
    }
}
