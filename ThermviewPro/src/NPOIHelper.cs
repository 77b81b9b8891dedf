using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.Streaming;

namespace WpfApplication1
{
    /// <summary>
    /// Writes a DataTable to an .xlsx file with NPOI.
    /// </summary>
    public static class NPOIHelper
    {
        /// <summary>
        /// One sheet (named sheetName, or "Sheet1"); the column names first when isColumnWritten,
        /// then one row per table row, each value as text. An existing file is replaced.
        /// </summary>
        public static void ExportDTtoExcel(DataTable dt, string sheetName, string path, bool isColumnWritten)
        {
            // The streaming workbook keeps only a window of rows in memory: a whole image of
            // temperatures is large.
            SXSSFWorkbook workbook = new SXSSFWorkbook(100);
            try
            {
                ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(sheetName) ? "Sheet1" : sheetName);
                int r = 0;
                if (isColumnWritten)
                {
                    IRow head = sheet.CreateRow(r++);
                    for (int i = 0; i < dt.Columns.Count; i++)
                        head.CreateCell(i).SetCellValue(dt.Columns[i].ColumnName);
                }
                foreach (DataRow dr in dt.Rows)
                {
                    IRow row = sheet.CreateRow(r++);
                    for (int i = 0; i < dt.Columns.Count; i++)
                        row.CreateCell(i).SetCellValue(Convert.ToString(dr[i]));
                }
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fs);
                }
            }
            finally
            {
                workbook.Dispose();
            }
        }
    }
}
