using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace WpfApplication1
{
    /// <summary>
    /// Writes a DataTable to a .csv file (UTF-8, comma separated, RFC 4180 quoting).
    /// </summary>
    public static class CsvHelper
    {
        /// <summary>
        /// The column names first when isColumnWritten, then one line per row. An existing file
        /// is replaced.
        /// </summary>
        public static void dt2csv(DataTable dt, string path, bool isColumnWritten)
        {
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
            {
                if (isColumnWritten)
                    sw.WriteLine(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => Field(c.ColumnName))));
                foreach (DataRow dr in dt.Rows)
                    sw.WriteLine(string.Join(",", dr.ItemArray.Select(v => Field(Convert.ToString(v)))));
            }
        }

        private static string Field(string s)
        {
            if (s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return s;
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }
    }
}
