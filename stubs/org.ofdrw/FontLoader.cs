// Stand-in for the outside library org.ofdrw (see ConvertHelper.cs): FontLoader finds the fonts
// installed on this machine (TrueType/OpenType files in the system and user font folders), reads
// each one's family names (every language) and style from its own tables, and serves them to
// PDFsharp as its font resolver, with the fonts that an OFD file carries itself.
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
                    if (extension != ".ttf" && extension != ".otf")
                        continue;
                    try
                    {
                        Add(file, File.ReadAllBytes(file));
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentOutOfRangeException || ex is IndexOutOfRangeException)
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
            Face face = faces.FirstOrDefault(f => f.Bold == bold && f.Italic == italic)
                ?? faces.FirstOrDefault(f => !f.Bold && !f.Italic) ?? faces[0];
            Log($"{familyName} -> {face.File}");
            return new FontResolverInfo(face.File, bold && !face.Bold, italic && !face.Italic);
        }

        public byte[] GetFont(string faceName)
        {
            return _embedded.TryGetValue(faceName, out byte[] data) ? data : File.ReadAllBytes(faceName);
        }

        private List<Face> Find(string familyName)
        {
            return familyName != null && _families.TryGetValue(familyName.Trim(), out List<Face> faces) ? faces : null;
        }

        private void Add(string file, byte[] data)
        {
            var face = new Face { File = file };
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The table directory follows the 12-byte offset table, 16 bytes a table.
            int tableCount = U16(data, 4);
            for (int i = 0; i < tableCount; i++)
            {
                int record = 12 + 16 * i;
                string tag = Encoding.ASCII.GetString(data, record, 4);
                int offset = (int)U32(data, record + 8);
                if (tag == "head")
                {
                    int macStyle = U16(data, offset + 44);
                    face.Bold = (macStyle & 1) != 0;
                    face.Italic = (macStyle & 2) != 0;
                }
                else if (tag == "name")
                {
                    int count = U16(data, offset + 2), strings = offset + U16(data, offset + 4);
                    for (int n = 0; n < count; n++)
                    {
                        int r = offset + 6 + 12 * n;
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
            foreach (string name in names.Where(n => n.Trim().Length > 0))
            {
                if (!_families.TryGetValue(name.Trim(), out List<Face> faces))
                    _families[name.Trim()] = faces = new List<Face>();
                faces.Add(face);
            }
            Log($"{file}: {string.Join(", ", names)}");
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
        }
    }
}
