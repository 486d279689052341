using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// The installed font files by family, so that new text is written in the font the user chose: every .ttf, .otf and
/// .ttc under <see cref="Folder"/>, known by the family names (name ID 1, Windows platform, every language) and the
/// bold/italic bits (head.macStyle) of its first face.
/// </summary>
public static class InstalledFonts
{
    private static string _folder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
    private static List<Face> _faces;

    /// <summary>The fonts folder: Windows' Fonts folder; under Mono Environment.SpecialFolder.Fonts (~/.fonts).</summary>
    public static string Folder
    {
        get => _folder;
        set
        {
            _folder = value;
            _faces = null;
        }
    }

    /// <summary>
    /// The file of <paramref name="family"/> (compared without spaces, in any case) in that style, else its regular face,
    /// else any of its faces; null when the family is not installed.
    /// </summary>
    public static string Find(string family, bool bold, bool italic)
    {
        if (string.IsNullOrEmpty(family))
        {
            return null;
        }
        string key = Key(family);
        var faces = (_faces ??= ReadFaces()).Where(f => f.Families.Contains(key)).ToList();
        return (faces.FirstOrDefault(f => f.Bold == bold && f.Italic == italic) ?? faces.FirstOrDefault(f => !f.Bold && !f.Italic) ?? faces.FirstOrDefault())?.Path;
    }

    private static string Key(string family) => family.Replace(" ", string.Empty).ToLowerInvariant();

    private static List<Face> ReadFaces()
    {
        if (string.IsNullOrEmpty(_folder) || !Directory.Exists(_folder))
        {
            return new List<Face>();
        }
        return Directory.EnumerateFiles(_folder, "*.*", SearchOption.AllDirectories)
            .Where(f => new[] { ".ttf", ".otf", ".ttc" }.Contains(System.IO.Path.GetExtension(f).ToLowerInvariant()))
            .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
            .Select(ReadFace).Where(f => f != null).ToList();
    }

    /// <summary>Reads the table directory (of the first font of a collection), head.macStyle and the family names.</summary>
    private static Face ReadFace(string path)
    {
        try
        {
            using var stream = File.OpenRead(path);
            using var reader = new BinaryReader(stream);
            ushort U16() => (ushort)(reader.ReadByte() << 8 | reader.ReadByte());
            uint U32() => (uint)U16() << 16 | U16();
            uint start = 0;
            if (U32() == 0x74746366)
            {
                stream.Position = 12;
                start = U32();
            }
            stream.Position = start + 4;
            int tables = U16();
            uint name = 0, head = 0;
            for (int i = 0; i < tables; i++)
            {
                stream.Position = start + 12 + 16 * i;
                uint tag = U32();
                stream.Position += 4;
                uint offset = U32();
                name = tag == 0x6E616D65 ? offset : name;
                head = tag == 0x68656164 ? offset : head;
            }
            if (name == 0 || head == 0)
            {
                return null;
            }
            stream.Position = head + 44;
            int style = U16();
            stream.Position = name + 2;
            int count = U16();
            uint strings = name + U16();
            var face = new Face { Path = path, Bold = (style & 1) != 0, Italic = (style & 2) != 0 };
            for (int i = 0; i < count; i++)
            {
                stream.Position = name + 6 + 12 * i;
                int platform = U16();
                stream.Position += 4;
                int nameId = U16();
                int length = U16();
                int offset = U16();
                if (platform == 3 && nameId == 1)
                {
                    stream.Position = strings + offset;
                    face.Families.Add(Key(Encoding.BigEndianUnicode.GetString(reader.ReadBytes(length))));
                }
            }
            return face;
        }
        catch (IOException)
        {
            return null;
        }
    }

    private class Face
    {
        public string Path;
        public bool Bold;
        public bool Italic;
        public readonly HashSet<string> Families = new HashSet<string>();
    }
}
