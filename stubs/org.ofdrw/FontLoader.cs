// Stand-in for the outside library org.ofdrw (see ConvertHelper.cs): FontLoader finds the fonts
// installed on this machine (TrueType/OpenType files and collections in the system and user font folders), reads
// each one's family names (every language) and style from its own tables, and serves them to
// PDFsharp as its font resolver (a face of a font collection as a font of its own), with the fonts
// that an OFD file carries itself.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Fonts;

namespace org.ofdrw.converter
{
    public sealed class FontLoader : IFontResolver
    {
        private static readonly Lazy<FontLoader> s_instance = new Lazy<FontLoader>(() => new FontLoader());

        /// <summary>
        /// Families tried, in order, for a family that is not installed.
        /// </summary>
        private static readonly string[] s_fallbacks =
        {
            "SimSun", "宋体", "Microsoft YaHei", "微软雅黑", "Noto Sans CJK SC", "Source Han Sans SC", "WenQuanYi Micro Hei",
            "Arial", "Liberation Sans", "DejaVu Sans",
        };

        private readonly Dictionary<string, List<Face>> _families = new Dictionary<string, List<Face>>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, byte[]> _embedded = new ConcurrentDictionary<string, byte[]>();

        /// <summary>
        /// When true, the loader writes which font files it found and how families were mapped.
        /// </summary>
        public static bool DEBUG;

        private FontLoader()
        {
            foreach (string folder in FontFolders().Where(Directory.Exists))
            {
                foreach (string file in Directory.EnumerateFiles(folder, "*.*", SearchOption.AllDirectories))
                {
                    string extension = Path.GetExtension(file).ToLowerInvariant();
                    if (extension != ".ttf" && extension != ".otf" && extension != ".ttc")
                        continue;
                    try
                    {
                        AddFile(file);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is IndexOutOfRangeException)
                    {
                        Log($"skipped {file}: {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// The loader, which finds the installed fonts on first use.
        /// </summary>
        public static FontLoader getInstance() => s_instance.Value;

        /// <summary>
        /// Makes font data that a document carries usable under its own face name.
        /// </summary>
        internal string AddEmbedded(byte[] data)
        {
            string faceName = "embedded:" + Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(data));
            _embedded.TryAdd(faceName, data);
            return faceName;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            if (familyName != null && _embedded.ContainsKey(familyName))
                return new FontResolverInfo(familyName, bold, italic);
            List<Face> faces = Find(familyName) ?? s_fallbacks.Select(Find).FirstOrDefault(f => f != null) ?? _families.Values.FirstOrDefault();
            if (faces == null)
            {
                Log($"no font for {familyName}");
                return null;
            }
            // The face of the style asked for, else a plain one, nearest to normal (or bold) weight
            // and normal width.
            int weight = bold ? 700 : 400;
            Face face = faces
                .OrderBy(f => f.Bold == bold && f.Italic == italic ? 0 : !f.Bold && !f.Italic ? 1 : 2)
                .ThenBy(f => Math.Abs(f.Weight - weight) + 100 * Math.Abs(f.Width - 5))
                .First();
            Log($"{familyName} -> {face.File}");
            return new FontResolverInfo(face.File, bold && !face.Bold, italic && !face.Italic);
        }

        public byte[] GetFont(string faceName)
        {
            if (_embedded.TryGetValue(faceName, out byte[] data))
                return data;
            // "file#n" is face n of a font collection, which PDFsharp takes only as a font of its own.
            int hash = faceName.LastIndexOf('#');
            if (hash > 0 && int.TryParse(faceName.Substring(hash + 1), out int index))
                return ExtractFace(File.ReadAllBytes(faceName.Substring(0, hash)), index);
            return File.ReadAllBytes(faceName);
        }

        private List<Face> Find(string familyName)
        {
            return familyName != null && _families.TryGetValue(familyName.Trim(), out List<Face> faces) ? faces : null;
        }

        private void AddFile(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                byte[] header = Read(stream, 0, 12);
                if (Encoding.ASCII.GetString(header, 0, 4) != "ttcf")
                {
                    AddFace(stream, file, 0);
                    return;
                }
                int count = (int)U32(header, 8);
                byte[] offsets = Read(stream, 12, 4 * count);
                for (int i = 0; i < count; i++)
                    AddFace(stream, file + "#" + i, U32(offsets, 4 * i));
            }
        }

        /// <summary>
        /// Indexes the face whose table directory starts at offset under its family names.
        /// </summary>
        private void AddFace(FileStream stream, string faceName, long offset)
        {
            var face = new Face { File = faceName };
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The table directory follows the 12-byte offset table, 16 bytes a table.
            int tableCount = U16(Read(stream, offset, 12), 4);
            byte[] records = Read(stream, offset + 12, 16 * tableCount);
            for (int i = 0; i < tableCount; i++)
            {
                string tag = Encoding.ASCII.GetString(records, 16 * i, 4);
                long tableOffset = U32(records, 16 * i + 8);
                if (tag == "OS/2")
                {
                    byte[] os2 = Read(stream, tableOffset + 4, 4);
                    face.Weight = U16(os2, 0);
                    face.Width = U16(os2, 2);
                }
                else if (tag == "head")
                {
                    int macStyle = U16(Read(stream, tableOffset + 44, 2), 0);
                    face.Bold = (macStyle & 1) != 0;
                    face.Italic = (macStyle & 2) != 0;
                }
                else if (tag == "name")
                {
                    byte[] data = Read(stream, tableOffset, (int)U32(records, 16 * i + 12));
                    int count = U16(data, 2), strings = U16(data, 4);
                    for (int n = 0; n < count; n++)
                    {
                        int r = 6 + 12 * n;
                        int platform = U16(data, r), nameId = U16(data, r + 6), length = U16(data, r + 8), start = strings + U16(data, r + 10);
                        // 1: family, 16: typographic family.
                        if (nameId != 1 && nameId != 16)
                            continue;
                        if (platform == 0 || platform == 3)
                            names.Add(Encoding.BigEndianUnicode.GetString(data, start, length));
                        else if (platform == 1 && U16(data, r + 2) == 0)
                            names.Add(Encoding.ASCII.GetString(data, start, length));
                    }
                }
            }
            foreach (string name in names.Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                if (!_families.TryGetValue(name, out List<Face> faces))
                    _families[name] = faces = new List<Face>();
                faces.Add(face);
            }
            Log($"{faceName}: {string.Join(", ", names)}");
        }

        /// <summary>
        /// Face index of a font collection as a font file of its own: its tables copied after a
        /// new table directory that points at them.
        /// </summary>
        private static byte[] ExtractFace(byte[] collection, int index)
        {
            int offset = (int)U32(collection, 12 + 4 * index);
            int count = U16(collection, offset + 4);
            int position = 12 + 16 * count;
            var directory = new byte[position];
            Array.Copy(collection, offset, directory, 0, 12);
            var tables = new MemoryStream();
            for (int i = 0; i < count; i++)
            {
                int record = offset + 12 + 16 * i;
                int tableOffset = (int)U32(collection, record + 8), length = (int)U32(collection, record + 12);
                Array.Copy(collection, record, directory, 12 + 16 * i, 16);
                PutU32(directory, 12 + 16 * i + 8, (uint)(position + tables.Length));
                tables.Write(collection, tableOffset, length);
                while (tables.Length % 4 != 0)
                    tables.WriteByte(0);
            }
            return directory.Concat(tables.ToArray()).ToArray();
        }

        private static byte[] Read(FileStream stream, long offset, int count)
        {
            var buffer = new byte[count];
            stream.Position = offset;
            int done = 0, read;
            while (done < count && (read = stream.Read(buffer, done, count - done)) > 0)
                done += read;
            if (done < count)
                throw new IOException("The font file ends too early.");
            return buffer;
        }

        private static void PutU32(byte[] data, int at, uint value)
        {
            data[at] = (byte)(value >> 24);
            data[at + 1] = (byte)(value >> 16);
            data[at + 2] = (byte)(value >> 8);
            data[at + 3] = (byte)value;
        }

        private static IEnumerable<string> FontFolders()
        {
            yield return Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts");
            yield return "/usr/share/fonts";
            yield return "/usr/local/share/fonts";
            yield return Path.Combine(home, ".fonts");
            yield return Path.Combine(home, ".local", "share", "fonts");
        }

        private static int U16(byte[] data, int at) => (data[at] << 8) | data[at + 1];

        private static uint U32(byte[] data, int at) => (uint)((data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3]);

        private static void Log(string message)
        {
            if (DEBUG)
                Console.WriteLine("FontLoader: " + message);
        }

        private sealed class Face
        {
            public string File;
            public bool Bold;
            public bool Italic;
            public int Weight = 400;
            public int Width = 5;
        }
    }
}
