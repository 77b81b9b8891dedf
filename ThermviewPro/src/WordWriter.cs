namespace ThermviewPro
{
    /// <summary>
    /// Word export captions; MainWindow fills them with the PDF and Excel ones when the language changes.
    /// </summary>
    public class WordWriter
    {
        public static string strFileName = "";
        public static string strSaveDate = "";
        public static string strSaveHour = "";
        public static string strMaxTemp = "";
        public static string strMinTemp = "";
        public static string strEmis = "";
        public static string strAmbient = "";
        public static string strRefTemp = "";
        public static string strHum = "";
        public static string strDistance = "";
        public static string strNo = "";
        public static string strAvgTemp = "";
        public static string strComment = "";
    }
}
