/*
 * Builds a map from family name to faces once, in the constructor, by reading the sfnt headers of
 * every .ttf, .ttc and .otf file under the font folders. After that the map is only read. PDFsharp
 * calls ResolveTypeface with a family and style and gets back a face name of the form "path#index"
 * plus flags for simulated bold or italic. It then passes that name to GetFont, which returns the
 * file's bytes, or for a face inside a collection rebuilds those bytes into a font file of its
 * own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Fonts;

namespace ThermviewPro
{
    /// <summary>
    /// Gives PDFsharp the TrueType fonts installed on the system it runs on (the Windows font
    /// folders, or the usual Linux ones), found by the family names in their name tables.
    /// A family that is not installed falls back to a common one; a missing bold or italic face is
    /// simulated. Faces of a collection (.ttc) are handed over as fonts of their own.
    /// </summary>
    public class SystemFontResolver : IFontResolver
    {
        /// <summary>
        /// Face is one face of a font file. Index is its position in a collection (0 for a plain
        /// font), and Bold and Italic come from the head table's macStyle bits.
        /// </summary>
        private class Face
        {
            public string File;
            public int Index;
            public bool Bold;
            public bool Italic;
        }

        /// <summary>
        /// When a family is missing, these are tried in order; if none is installed, the first
        /// family found in the scan is used.
        /// </summary>
        private static readonly string[] Fallbacks = { "Arial", "Microsoft YaHei", "SimSun", "DejaVu Sans", "Liberation Sans" };
        private static readonly object sync = new object();
        private static SystemFontResolver instance;
        /// <summary>
        /// Keys ignore case. A face is listed under every distinct family-name string in its name
        /// table, so a font that carries its name in several languages can be found by any of them.
        /// </summary>
        private readonly Dictionary<string, List<Face>> families = new Dictionary<string, List<Face>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Sets the resolver once for the process; PDFsharp takes only one.
        /// </summary>
        public static void Register()
        {
            // The lock stops two threads that call Register at once from both running the folder
            // scan and both setting the resolver.
            lock (sync)
            {
                if (instance == null)
                {
                    instance = new SystemFontResolver();
                    GlobalFontSettings.FontResolver = instance;
                }
            }
        }

        public SystemFontResolver()
        {
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string[] folders =
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                Path.Combine(local, "Microsoft", "Windows", "Fonts"),
                "/usr/share/fonts", "/usr/local/share/fonts",
                Path.Combine(home, ".fonts"), Path.Combine(home, ".local", "share", "fonts")
            };
            // GetFolderPath gives an empty string for a special folder that does not exist on this
            // system, so such entries are skipped along with folders that are not there.
            foreach (string folder in folders.Where(f => f != "" && Directory.Exists(f)))
            {
                // The search is recursive because font folders are often nested, for example one
                // subfolder per package under /usr/share/fonts.
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string ext = Path.GetExtension(file).ToLowerInvariant();
                    if (ext != ".ttf" && ext != ".ttc" && ext != ".otf")
                        continue;
                    try
                    {
                        using (FileStream fs = File.OpenRead(file))
                        {
                            // A collection header holds the tag, a version, the face count at byte
                            // 8, and from byte 12 one 4-byte offset per face; face 2's offset, for
                            // example, is read at 12 + 8 = 20.
                            if (U32(fs, 0) == 0x74746366) // 'ttcf'
                            {
                                uint count = U32(fs, 8);
                                for (int i = 0; i < count; i++)
                                    AddFace(fs, file, i, U32(fs, 12 + 4 * i));
                            }
                            else
                                AddFace(fs, file, 0, 0);
                        }
                    }
                    catch (Exception)
                    {
                        // A font file that can't be read is left out.
                    }
                }
            }
        }

        /// <summary>
        /// offset points at a table directory: the sfnt version (4 bytes), the table count at +4,
        /// then 16-byte records from +12, each holding a tag, a checksum, the table's offset at +8
        /// and its length.
        /// </summary>
        private void AddFace(FileStream fs, string file, int index, long offset)
        {
            // A value of -1 means the table was not found, and the face is then skipped.
            long name = -1, head = -1;
            bool glyf = false;
            int tables = U16(fs, offset + 4);
            for (int t = 0; t < tables; t++)
            {
                // For example, table 3's record starts at offset + 12 + 48 = offset + 60.
                long record = offset + 12 + 16 * t;
                uint tag = U32(fs, record);
                if (tag == 0x6E616D65) name = U32(fs, record + 8);      // 'name'
                else if (tag == 0x68656164) head = U32(fs, record + 8); // 'head'
                else if (tag == 0x676C7966) glyf = true;                // 'glyf'
            }
            // PDFsharp embeds TrueType outlines only.
            if (!glyf || name < 0 || head < 0)
                return;
            // macStyle is read at byte 44 of the head table: bit 0 is bold and bit 1 is italic, so
            // a value of 3 marks a bold italic face.
            int macStyle = U16(fs, head + 44);
            Face face = new Face { File = file, Index = index, Bold = (macStyle & 1) != 0, Italic = (macStyle & 2) != 0 };
            // The name table holds its record count at +2 and the start of its string storage at
            // +4, followed by 12-byte records from +6: platform, encoding, language, name ID,
            // length at +8, and string offset at +10, counted from the storage start.
            int records = U16(fs, name + 2);
            long strings = name + U16(fs, name + 4);
            for (int r = 0; r < records; r++)
            {
                long record = name + 6 + 12 * r;
                int platform = U16(fs, record), encoding = U16(fs, record + 2), nameId = U16(fs, record + 6);
                // Family names (ID 1) in UTF-16BE: Unicode platform, or Windows symbol/BMP/full.
                if (nameId != 1 || !(platform == 0 || platform == 3 && (encoding == 0 || encoding == 1 || encoding == 10)))
                    continue;
                string family = Encoding.BigEndianUnicode.GetString(Read(fs, strings + U16(fs, record + 10), U16(fs, record + 8)));
                List<Face> list;
                if (!families.TryGetValue(family, out list))
                    families[family] = list = new List<Face>();
                // The same Face object can come from several records that spell the same family,
                // such as the Unicode and Windows copies. The reference check keeps it listed once
                // under that key.
                if (!list.Contains(face))
                    list.Add(face);
            }
        }

        /// <summary>
        /// Faces are matched in this order: same bold and italic, then same bold, then regular,
        /// then the first face. For example, asking Arial for bold italic when only regular and
        /// bold are installed picks the bold face and returns italic simulation on and bold
        /// simulation off.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            List<Face> faces;
            if (!families.TryGetValue(familyName, out faces))
            {
                string fallback = Fallbacks.FirstOrDefault(f => families.ContainsKey(f));
                // When no font at all was found, the map is empty, faces stays null and PDFsharp
                // receives null.
                faces = fallback != null ? families[fallback] : families.Values.FirstOrDefault();
                if (faces == null)
                    return null;
            }
            Face face = faces.FirstOrDefault(f => f.Bold == bold && f.Italic == italic)
                ?? faces.FirstOrDefault(f => f.Bold == bold)
                ?? faces.FirstOrDefault(f => !f.Bold && !f.Italic)
                ?? faces[0];
            // The face name built here is the string PDFsharp later hands to GetFont; each
            // simulation flag is on only when the style is asked for and the chosen face lacks it.
            return new FontResolverInfo(face.File + "#" + face.Index, bold && !face.Bold, italic && !face.Italic);
        }

        public byte[] GetFont(string faceName)
        {
            // LastIndexOf is used so that a '#' inside the path does not split the name.
            int hash = faceName.LastIndexOf('#');
            int index = int.Parse(faceName.Substring(hash + 1));
            byte[] data = File.ReadAllBytes(faceName.Substring(0, hash));
            if (BE32(data, 0) != 0x74746366)
                return data;
            // The face's table directory put in front of the whole collection, its table offsets
            // moved on by the directory's size, is a font file of its own.
            int offset = (int)BE32(data, 12 + 4 * index);
            // The directory size is 12 bytes plus 16 per table; 20 tables, for example, give 12 +
            // 320 = 332 bytes.
            int size = 12 + 16 * ((data[offset + 4] << 8) | data[offset + 5]);
            // The table offsets in the copied directory count from the start of the collection,
            // which now sits size bytes further in, so each offset is raised by size below.
            byte[] font = new byte[size + data.Length];
            Array.Copy(data, offset, font, 0, size);
            Array.Copy(data, 0, font, size, data.Length);
            // p starts at the offset field of the first record (12 + 8) and steps one 16-byte
            // record at a time.
            for (int p = 12 + 8; p < size; p += 16)
            {
                uint moved = BE32(font, p) + (uint)size;
                font[p] = (byte)(moved >> 24);
                font[p + 1] = (byte)(moved >> 16);
                font[p + 2] = (byte)(moved >> 8);
                font[p + 3] = (byte)moved;
            }
            return font;
        }

        /// <summary>
        /// A short read throws EndOfStreamException, which the constructor catches, so a truncated
        /// font file is left out.
        /// </summary>
        private static byte[] Read(FileStream fs, long position, int count)
        {
            byte[] b = new byte[count];
            fs.Position = position;
            if (fs.Read(b, 0, count) != count)
                throw new EndOfStreamException();
            return b;
        }

        /// <summary>
        /// Values in sfnt tables are big-endian, most significant byte first.
        /// </summary>
        private static int U16(FileStream fs, long position)
        {
            byte[] b = Read(fs, position, 2);
            return (b[0] << 8) | b[1];
        }

        private static uint U32(FileStream fs, long position)
        {
            return BE32(Read(fs, position, 4), 0);
        }

        private static uint BE32(byte[] b, int i)
        {
            return ((uint)b[i] << 24) | ((uint)b[i + 1] << 16) | ((uint)b[i + 2] << 8) | b[i + 3];
        }
    }
}
