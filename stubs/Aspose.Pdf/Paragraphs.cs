// Part of the Aspose.Pdf stand-in (see Document.cs): the paragraphs the form puts on new pages, an image
// and a text fragment, laid out top to bottom by PageFlow and drawn with PDFsharp.
using System;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
    /// <summary>Lays paragraphs out top to bottom on a page; what does not fit goes on a new page.</summary>
    internal sealed class PageFlow : IDisposable
    {
        private const double Margin = 36;
        private readonly PdfDocument _document;
        private PdfPage _page;
        private XGraphics _graphics;
        private double _y = Margin;

        public PageFlow(PdfDocument document, PdfPage page)
        {
            _document = document;
            _page = page;
        }

        public double Left => Margin;
        public double Width => _page.Width.Point - 2 * Margin;
        public double Height => _page.Height.Point - 2 * Margin;

        public XGraphics Graphics => _graphics ?? (_graphics = XGraphics.FromPdfPage(_page));

        /// <summary>Takes a band of the given height and returns the graphics and the band's top.</summary>
        public XGraphics Take(double height, out double top)
        {
            if (_y + height > _page.Height.Point - Margin && _y > Margin)
            {
                Graphics.Dispose();
                _page = _document.AddPage();
                _graphics = XGraphics.FromPdfPage(_page);
                _y = Margin;
            }
            top = _y;
            _y += height;
            return Graphics;
        }

        public void Dispose()
        {
            _graphics?.Dispose();
        }
    }

    public class Image : BaseParagraph
    {
        public string File { get; set; }
        public double FixWidth { get; set; }
        public double FixHeight { get; set; }

        internal override void Draw(PageFlow flow)
        {
            XImage image = Load(File);
            double width = image.PointWidth;
            double height = image.PointHeight;
            if (FixWidth > 0 && FixHeight > 0)
            {
                width = FixWidth;
                height = FixHeight;
            }
            else if (FixWidth > 0)
            {
                height = height * FixWidth / width;
                width = FixWidth;
            }
            else if (FixHeight > 0)
            {
                width = width * FixHeight / height;
                height = FixHeight;
            }
            double scale = Math.Min(1, Math.Min(flow.Width / width, flow.Height / height));
            width *= scale;
            height *= scale;
            XGraphics graphics = flow.Take(height, out double top);
            graphics.DrawImage(image, flow.Left, top, width, height);
        }

        // JPEG goes in as it is; other kinds (BMP, GIF, PNG, TIF) are read by System.Drawing and handed on as PNG.
        private static XImage Load(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (extension == ".jpg" || extension == ".jpeg")
            {
                return XImage.FromFile(fileName);
            }
            MemoryStream png = new MemoryStream();
            using (System.Drawing.Image bitmap = System.Drawing.Image.FromFile(fileName))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            png.Position = 0;
            return XImage.FromStream(png);
        }
    }
}

namespace Aspose.Pdf.Text
{
    public class TextFragment : BaseParagraph
    {
        public TextFragment(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        internal override void Draw(PageFlow flow)
        {
            SystemFontResolver.Install();
            XFont font = new XFont(SystemFontResolver.FamilyName, 12);
            foreach (string paragraph in Text.Replace("\r\n", "\n").Split('\n'))
            {
                string rest = paragraph;
                do
                {
                    // Takes the longest head of the line that fits the width (at least one character).
                    int length = 1, longest = rest.Length;
                    while (length < longest)
                    {
                        int middle = (length + longest + 1) / 2;
                        if (flow.Graphics.MeasureString(rest.Substring(0, middle), font).Width <= flow.Width)
                            length = middle;
                        else
                            longest = middle - 1;
                    }
                    XGraphics graphics = flow.Take(font.GetHeight(), out double top);
                    graphics.DrawString(rest.Substring(0, length), font, XBrushes.Black, new XPoint(flow.Left, top + font.GetHeight() * 0.8));
                    rest = rest.Substring(length);
                }
                while (rest.Length > 0);
            }
        }
    }

    /// <summary>
    /// PDFsharp finds no fonts by itself off Windows: this resolver gives every family the first font file
    /// found among the usual Windows and Linux places.
    /// </summary>
    internal sealed class SystemFontResolver : IFontResolver
    {
        public const string FamilyName = "Arial";
        private static readonly object Gate = new object();
        private static readonly string[] Candidates =
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
            "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
            "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf",
        };

        public static void Install()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new SystemFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            return new FontResolverInfo("SystemFont");
        }

        public byte[] GetFont(string faceName)
        {
            foreach (string candidate in Candidates)
            {
                if (File.Exists(candidate))
                {
                    return File.ReadAllBytes(candidate);
                }
            }
            throw new FileNotFoundException("No font file found for PDF text.");
        }
    }
}
