using System.Runtime.InteropServices;

namespace ThermviewPro
{
    /// <summary>
    /// The fixed-size record in front of each entry of a .rephir file, followed by Length bytes of
    /// the entry's file. PageRptList.InsertImg writes it and ReadImg reads it, both sized by
    /// Marshal.SizeOf. Unicode so file names and comments in any language survive; the bools
    /// marshal as 4-byte Win32 BOOLs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct RPControl
    {
        /// <summary>Entry file name (cover.xml or a .Hir)</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Name;
        /// <summary>The page's comment</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Comment;
        /// <summary>Bytes of the entry's file</summary>
        public int Length;
        public bool IsShowIR;
        public bool IsShowVL;
        public bool IsShowData;
        public bool IsShowComment;
        public bool IsShowInfo;
    }
}
