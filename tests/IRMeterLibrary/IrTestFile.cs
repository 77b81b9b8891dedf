using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tests.IRMeterLibrary
{
    /// <summary>
    /// Writes a thermal image file in the layout the library reads: sections, then File_Para_t
    /// (84 bytes), TypeNum Type_Data_t entries (type, pointer, length: 3 x int32), and the int32
    /// offset of File_Para_t as the last 4 bytes. The IR section (type 0) holds IR_Header_t
    /// (38 bytes, packed) and, 1792 bytes past its start, the 16-bit AD samples row by row.
    /// </summary>
    public class IrTestFile
    {
        public int Width = 8, Height = 6;
        public ushort[] AD;                       // Width x Height samples, row by row
        public float MinTemp = 20, MaxTemp = 40;  // degrees, stored as (t + 100) * 10
        public short Emiss = 100, TempRange, Color;
        public int Level, Span;                   // 0: the frame's lowest AD and its range
        public float Env = 20, Humid = 50, RefTemp = 20, Distance, Offset;
        public string Model = "T160", Serial = "SN0001", SaveTime = "20240102030405";
        public ushort ImageWidth = 640, ImageHeight = 480, SaveWidth, SaveHeight, MixIRZoom = 100, MixVisibleZoom = 100;
        public int ExtraTypeNum;                  // entries claimed beyond those written
        public byte[] Jpeg = new byte[0];         // bytes before the first section
        public List<KeyValuePair<int, byte[]>> Sections = new List<KeyValuePair<int, byte[]>>();

        public IrTestFile()
        {
            AD = new ushort[Width * Height];
            for (int i = 0; i < AD.Length; i++)
                AD[i] = (ushort)(1000 + 10 * i);  // coldest at (0,0), hottest at the last pixel
        }

        public IrTestFile Add(int type, byte[] data)
        {
            Sections.Add(new KeyValuePair<int, byte[]>(type, data));
            return this;
        }

        public byte[] Build()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            var dir = new List<int[]>();
            w.Write(Jpeg);

            int ir = (int)ms.Position;
            int minAD = int.MaxValue, maxAD = 0;
            foreach (ushort a in AD) { minAD = Math.Min(minAD, a); maxAD = Math.Max(maxAD, a); }
            w.Write(Emiss);
            w.Write((short)Math.Round((MaxTemp + 100) * 10));
            w.Write((short)Math.Round((MinTemp + 100) * 10));
            w.Write(TempRange);
            w.Write(Color);
            w.Write(Level != 0 ? Level : minAD);
            w.Write(Span != 0 ? Span : Math.Max(1, maxAD - minAD));
            w.Write(Env); w.Write(Humid); w.Write(RefTemp); w.Write(Distance); w.Write(Offset);
            w.Write(new byte[1792 - 38]);
            foreach (ushort a in AD) w.Write(a);
            dir.Add(new[] { 0, ir, (int)ms.Position - ir });

            foreach (var s in Sections)
            {
                dir.Add(new[] { s.Key, (int)ms.Position, s.Value.Length });
                w.Write(s.Value);
            }

            int para = (int)ms.Position;
            w.Write(Fixed(Model, 16)); w.Write(Fixed(Serial, 32)); w.Write(Fixed(SaveTime, 16));
            foreach (int v in new int[] { Width, Height, ImageWidth, ImageHeight, SaveWidth, SaveHeight, MixIRZoom, MixVisibleZoom })
                w.Write((ushort)v);
            w.Write(dir.Count + ExtraTypeNum);
            foreach (int[] e in dir) { w.Write(e[0]); w.Write(e[1]); w.Write(e[2]); }
            w.Write(para);
            return ms.ToArray();
        }

        public string Write(string dir, string name = "test.hir")
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, Build());
            return path;
        }

        static byte[] Fixed(string s, int size)
        {
            var b = new byte[size];
            Encoding.ASCII.GetBytes(s, 0, Math.Min(s.Length, size - 1), b, 0);
            return b;
        }
    }

    /// <summary>A temp directory removed when the test ends.</summary>
    public class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "irtest_" + Guid.NewGuid().ToString("N"));
        public TempDir() { Directory.CreateDirectory(Path); }
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}
