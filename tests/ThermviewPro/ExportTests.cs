/*
 * Exports a DataTable of strings through NPOIHelper, CsvHelper and TxtHelper and reads each file
 * back into rows of cells. xlsx is read back with NPOI; csv and txt are read as UTF-8 and split on
 * comma or tab. Temperatures supplies the table and Export wraps writing and reading, so each
 * theory runs once per format. The csv quoting case is checked on the raw text, because the comma
 * split cannot read a quoted cell back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using ThermviewPro;
using WpfApplication1;
using Xunit;

namespace Tests.ThermviewPro
{
    // The image page's data export (PageImg.SaveData, and the report list's txt export): a table of
    // formatted temperatures, one row per image line, written as xlsx, csv or txt.
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test instance keeps parallel runs and old files apart; Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "tvp-export-" + Guid.NewGuid().ToString("N"));

        public ExportTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        // Built the way SaveData builds it: unnamed columns, each cell a temperature with its unit.
        private static DataTable Temperatures(int w, int h)
        {
            // Columns added without names get DataTable's defaults, Column1, Column2 and so on,
            // which the header test relies on.
            DataTable dt = new DataTable("");
            for (int i = 0; i < w; i++)
                dt.Columns.Add(new DataColumn());
            for (int j = 0; j < h; j++)
            {
                DataRow row = dt.NewRow();
                for (int i = 0; i < w; i++)
                    row[i] = (20 + i * 0.1 + j).ToString("F1") + "°C";
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static string[][] Export(string format, DataTable dt, string path, bool isColumnWritten)
        {
            switch (format)
            {
                case "xlsx":
                    NPOIHelper.ExportDTtoExcel(dt, null, path, isColumnWritten);
                    using (FileStream fs = File.OpenRead(path))
                    {
                        ISheet sheet = new XSSFWorkbook(fs).GetSheetAt(0);
                        List<string[]> rows = new List<string[]>();
                        for (int r = 0; r <= sheet.LastRowNum; r++)
                        {
                            IRow row = sheet.GetRow(r);
                            // NPOI's LastCellNum is one past the last cell index, so the range
                            // covers every cell; each cell is read as a string.
                            rows.Add(Enumerable.Range(0, row.LastCellNum).Select(c => row.GetCell(c).StringCellValue).ToArray());
                        }
                        return rows.ToArray();
                    }
                case "csv":
                    CsvHelper.dt2csv(dt, path, isColumnWritten);
                    return File.ReadAllLines(path, Encoding.UTF8).Select(l => l.Split(',')).ToArray();
                default:
                    TxtHelper.dt2txt(dt, path, isColumnWritten);
                    return File.ReadAllLines(path, Encoding.UTF8).Select(l => l.Split('\t')).ToArray();
            }
        }

        [Theory]
        [InlineData("xlsx")]
        [InlineData("csv")]
        [InlineData("txt")]
        public void ExportWritesEveryRowAndCellOfTheTable(string format)
        {
            DataTable dt = Temperatures(7, 5);

            string[][] rows = Export(format, dt, Path.Combine(dir, "data." + format), false);

            Assert.Equal(dt.Rows.Count, rows.Length);
            for (int j = 0; j < dt.Rows.Count; j++)
                Assert.Equal(dt.Rows[j].ItemArray.Cast<string>(), rows[j]);
        }

        [Theory]
        [InlineData("xlsx")]
        [InlineData("csv")]
        [InlineData("txt")]
        public void ColumnNamesComeFirstOnlyWhenAskedAndAnOldFileIsReplaced(string format)
        {
            string path = Path.Combine(dir, "data." + format);
            // Writes 40 rows first, so getting 3 rows back from the second export proves the file
            // was overwritten, not appended to.
            Export(format, Temperatures(3, 40), path, false);
            DataTable dt = Temperatures(3, 2);
            dt.Columns[0].ColumnName = "x0";

            string[][] rows = Export(format, dt, path, true);

            Assert.Equal(3, rows.Length);
            // Only the renamed first column differs; the others keep their default names in the
            // header row.
            Assert.Equal(new[] { "x0", "Column2", "Column3" }, rows[0]);
            Assert.Equal(dt.Rows[1].ItemArray.Cast<string>(), rows[2]);
        }

        [Fact]
        public void CsvQuotesValuesHoldingCommasQuotesOrLineBreaks()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("a");
            dt.Columns.Add("b");
            dt.Columns.Add("c");
            dt.Rows.Add("1,5", "say \"hi\"", "two\nlines");
            string path = Path.Combine(dir, "q.csv");

            CsvHelper.dt2csv(dt, path, false);

            // Each value is wrapped in quotes, inner quotes are doubled, and the line break stays
            // inside its quotes. The single row ends with Environment.NewLine, and no header is
            // written.
            Assert.Equal("\"1,5\",\"say \"\"hi\"\"\",\"two\nlines\"" + Environment.NewLine, File.ReadAllText(path, Encoding.UTF8));
        }
    }
}
