using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ThermviewPro;
using Xunit;

namespace Tests.ThermviewPro
{
    // A .rephir report is a run of entries, each an RPControl record followed by Length bytes of a file.
    // PageRptList.InsertImg writes the record with Marshal.StructureToPtr and ReadImg reads it back with
    // Marshal.PtrToStructure, both taking the record's size from Marshal.SizeOf; they run in WPF classes,
    // so here the record goes through the same Marshal calls.
    public class ReportFileTests
    {
        [Fact]
        public void RecordHasTheFixedLayoutSize()
        {
            // Name 260 and Comment 1024 UTF-16 characters, Length, five 4-byte BOOLs. Every report file
            // is split at this size; a change of layout would misread all existing files.
            Assert.Equal(260 * 2 + 1024 * 2 + 4 + 5 * 4, Marshal.SizeOf(typeof(RPControl)));
        }

        [Fact]
        public void ReportRoundTripsEntriesNamesCommentsAndFlags()
        {
            var entries = new List<KeyValuePair<RPControl, byte[]>>
            {
                // The cover entry carries a default record, as the save writes it.
                new KeyValuePair<RPControl, byte[]>(new RPControl { Name = "cover.xml" }, Encoding.Unicode.GetBytes("<root/>")),
                new KeyValuePair<RPControl, byte[]>(new RPControl { Name = "热像 01.Hir", Comment = "左侧接头过热, 85.3°C",
                    IsShowIR = true, IsShowData = true, IsShowComment = true }, new byte[] { 1, 2, 3, 0, 5 }),
                new KeyValuePair<RPControl, byte[]>(new RPControl { Name = "b.Hir", Comment = new string('x', 1023),
                    IsShowVL = true, IsShowInfo = true }, new byte[70000]),
            };
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rephir");
            try
            {
                using (var fs = new FileStream(file, FileMode.Create))
                {
                    foreach (var e in entries)
                    {
                        RPControl rp = e.Key;
                        rp.Length = e.Value.Length;
                        byte[] record = new byte[Marshal.SizeOf(rp)];
                        IntPtr p = Marshal.AllocHGlobal(record.Length);
                        Marshal.StructureToPtr(rp, p, false);
                        Marshal.Copy(p, record, 0, record.Length);
                        Marshal.FreeHGlobal(p);
                        fs.Write(record, 0, record.Length);
                        fs.Write(e.Value, 0, e.Value.Length);
                    }
                }

                var read = new List<KeyValuePair<RPControl, byte[]>>();
                using (var br = new BinaryReader(File.OpenRead(file)))
                {
                    long left = br.BaseStream.Length;
                    while (left > 0)
                    {
                        byte[] record = br.ReadBytes(Marshal.SizeOf(typeof(RPControl)));
                        IntPtr p = Marshal.AllocHGlobal(record.Length);
                        Marshal.Copy(record, 0, p, record.Length);
                        RPControl rp = (RPControl)Marshal.PtrToStructure(p, typeof(RPControl));
                        Marshal.FreeHGlobal(p);
                        byte[] content = br.ReadBytes(rp.Length);
                        left -= record.Length + content.Length;
                        read.Add(new KeyValuePair<RPControl, byte[]>(rp, content));
                    }
                }

                Assert.Equal(entries.Count, read.Count);
                for (int i = 0; i < entries.Count; i++)
                {
                    RPControl a = entries[i].Key, b = read[i].Key;
                    Assert.Equal(a.Name, b.Name);
                    Assert.Equal(a.Comment ?? "", b.Comment ?? "");
                    Assert.Equal(entries[i].Value.Length, b.Length);
                    Assert.Equal(new[] { a.IsShowIR, a.IsShowVL, a.IsShowData, a.IsShowComment, a.IsShowInfo },
                                 new[] { b.IsShowIR, b.IsShowVL, b.IsShowData, b.IsShowComment, b.IsShowInfo });
                    Assert.Equal(entries[i].Value, read[i].Value);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
