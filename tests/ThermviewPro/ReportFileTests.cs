using System.Runtime.InteropServices;
using ThermviewPro;
using Xunit;

namespace Tests.ThermviewPro
{
    // A .rephir report is a run of entries, each an RPControl record followed by Length bytes of a file.
    // PageRptList.InsertImg writes the record and MainWindow.ReadImg reads it back, both taking the
    // record's size from Marshal.SizeOf.
    public class ReportFileTests
    {
        [Fact]
        public void RecordHasTheFixedLayoutSize()
        {
            // Name 260 and Comment 1024 UTF-16 characters, Length, five 4-byte BOOLs. Every report file
            // is split at this size; a change of layout would misread all existing files.
            Assert.Equal(260 * 2 + 1024 * 2 + 4 + 5 * 4, Marshal.SizeOf(typeof(RPControl)));
        }
    }
}
