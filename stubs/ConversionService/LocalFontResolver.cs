// Part of the conversion service stand-in (see Program.cs): gives PDFsharp one installed font for
// the text it writes (Arial on Windows, DejaVu Sans or else the first TrueType font elsewhere).
using System;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace ConversionService
{
    internal sealed class LocalFontResolver : IFontResolver
    {
        public const string Family = "Arial";

        private static readonly Lazy<byte[]> s_font = new Lazy<byte[]>(() => File.ReadAllBytes(FindFont()));

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo(Family);

        public byte[] GetFont(string faceName) => s_font.Value;

        private static string FindFont()
        {
            string windows = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf");
            string[] known = { windows, "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf" };
            string found = known.FirstOrDefault(File.Exists)
                ?? new[] { "/usr/share/fonts", "/usr/local/share/fonts" }.Where(Directory.Exists)
                    .SelectMany(d => Directory.EnumerateFiles(d, "*.ttf", SearchOption.AllDirectories)).FirstOrDefault();
            return found ?? throw new FileNotFoundException("No TrueType font is installed.");
        }
    }
}
