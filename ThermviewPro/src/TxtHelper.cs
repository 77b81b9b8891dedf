using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace ThermviewPro
{
    /// <summary>
    /// Writes a DataTable to a text file (UTF-8), one line per row, values separated by tabs.
    /// </summary>
    public static class TxtHelper
    {
        /// <summary>
        /// The column names first when isColumnWritten. An existing file is replaced.
        /// </summary>
        public static void dt2txt(DataTable dt, string path, bool isColumnWritten)
        {
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
            {
                if (isColumnWritten)
                    sw.WriteLine(string.Join("\t", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow dr in dt.Rows)
                    sw.WriteLine(string.Join("\t", dr.ItemArray.Select(v => Convert.ToString(v))));
            }
        }
    }
}
