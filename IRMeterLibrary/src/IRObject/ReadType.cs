/*
 * Labels a file's kind: None (0), Jpeg (1) or Hir (2).
 */
namespace IRMeterLibrary.IRObject
{
    /// <summary>
    /// 判斷檔案類型
    /// </summary>
    public enum ReadType
    {
        None = 0,
        Jpeg = 1,
        Hir = 2
    }
}
