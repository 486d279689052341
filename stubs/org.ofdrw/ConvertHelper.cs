// Stand-in for the outside library org.ofdrw (its converter), which no registry serves:
// ConvertHelper.toPdf turns an OFD file into a PDF with PDFsharp (served). An OFD file is a zip of
// XML: OFD.xml names the document, Document.xml its page size, resources and pages, and each page's
// Content.xml holds text, image and path objects placed in millimetres. Each page becomes a PDF page
// of the same size with those objects drawn on it (a page's template first); arcs in paths are
// drawn as straight lines, and shading, patterns, annotations and signatures are left out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace org.ofdrw.converter
{
    public static class ConvertHelper
    {
        /// <summary>
        /// Writes the PDF of the OFD file ofdPath to pdfPath. Throws IOException when the file is
        /// not an OFD file, and the exceptions of reading and writing files.
        /// </summary>
        public static void toPdf(java.nio.file.Path ofdPath, java.nio.file.Path pdfPath)
        {
            using (ZipArchive zip = ZipFile.OpenRead(ofdPath.Value))
            using (var pdf = new PdfDocument())
            {
                new OfdReader(zip).WriteTo(pdf);
                if (pdf.PageCount == 0)
                    throw new IOException("The OFD file has no pages.");
                pdf.Save(pdfPath.Value);
            }
        }

        private sealed class OfdReader
        {
            private const double PointsPerMillimetre = 72 / 25.4;

            private readonly ZipArchive _zip;
            private readonly Dictionary<string, XElement> _fonts = new Dictionary<string, XElement>();
            private readonly Dictionary<string, string> _fontFaces = new Dictionary<string, string>();
            private readonly Dictionary<string, string> _media = new Dictionary<string, string>();
            private readonly Dictionary<string, string> _templates = new Dictionary<string, string>();
            private readonly bool _ownResolver;

            internal OfdReader(ZipArchive zip)
            {
                _zip = zip;
                FontLoader loader = FontLoader.getInstance();
                // PDFsharp's font resolver is process-wide. The first conversion installs this
                // loader and leaves it in place for the rest of the process. When another resolver
                // was set first, _ownResolver stays false, fonts embedded in the OFD file are not
                // registered, and text is drawn by family name only. The Java library does not
                // draw with PDFsharp, so it has no such side effect.
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = loader;
                _ownResolver = GlobalFontSettings.FontResolver == loader;
            }

            internal void WriteTo(PdfDocument pdf)
            {
                XElement ofd = Load("OFD.xml") ?? throw new IOException("Not an OFD file: OFD.xml is missing.");
                string docRoot = Child(Child(ofd, "DocBody"), "DocRoot")?.Value.Trim() ?? throw new IOException("The OFD file names no document.");
                docRoot = Resolve(string.Empty, docRoot);
                XElement document = Load(docRoot) ?? throw new IOException("The OFD document is missing: " + docRoot);
                string docDir = Directory(docRoot);
                XElement common = Child(document, "CommonData");
                double[] pageBox = Numbers(Child(Child(common, "PageArea"), "PhysicalBox")?.Value) ?? new[] { 0, 0, 210.0, 297 };
                foreach (XElement res in Children(common, "PublicRes").Concat(Children(common, "DocumentRes")))
                    LoadResources(Resolve(docDir, res.Value.Trim()));
                foreach (XElement template in Children(common, "TemplatePage"))
                    _templates[(string)template.Attribute("ID") ?? string.Empty] = Resolve(docDir, (string)template.Attribute("BaseLoc") ?? string.Empty);

                foreach (XElement page in Children(Child(document, "Pages"), "Page"))
                {
                    string location = Resolve(docDir, (string)page.Attribute("BaseLoc") ?? string.Empty);
                    XElement content = Load(location);
                    if (content == null)
                        continue;
                    double[] box = Numbers(Child(Child(content, "Area"), "PhysicalBox")?.Value) ?? pageBox;
                    PdfPage pdfPage = pdf.AddPage();
                    pdfPage.Width = XUnit.FromMillimeter(box[2]);
                    pdfPage.Height = XUnit.FromMillimeter(box[3]);
                    using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                    {
                        graphics.ScaleTransform(PointsPerMillimetre);
                        graphics.TranslateTransform(-box[0], -box[1]);
                        foreach (XElement use in Children(content, "Template"))
                        {
                            if (_templates.TryGetValue((string)use.Attribute("TemplateID") ?? string.Empty, out string templateLocation))
                                DrawContent(graphics, Load(templateLocation));
                        }
                        DrawContent(graphics, content);
                    }
                }
            }

            private void LoadResources(string location)
            {
                XElement res = Load(location);
                if (res == null)
                    return;
                string baseDir = Resolve(Directory(location), (string)res.Attribute("BaseLoc") ?? string.Empty);
                foreach (XElement font in res.Descendants().Where(e => e.Name.LocalName == "Font"))
                {
                    string id = (string)font.Attribute("ID") ?? string.Empty;
                    _fonts[id] = font;
                    string fontFile = Child(font, "FontFile")?.Value.Trim();
                    byte[] data = fontFile == null ? null : Bytes(Resolve(baseDir, fontFile));
                    if (data != null && _ownResolver)
                        _fontFaces[id] = FontLoader.getInstance().AddEmbedded(data);
                }
                foreach (XElement media in res.Descendants().Where(e => e.Name.LocalName == "MultiMedia"))
                {
                    string file = Child(media, "MediaFile")?.Value.Trim();
                    if (file != null)
                        _media[(string)media.Attribute("ID") ?? string.Empty] = Resolve(baseDir, file);
                }
            }

            private void DrawContent(XGraphics graphics, XElement page)
            {
                XElement content = Child(page, "Content");
                if (content == null)
                    return;
                foreach (XElement layer in Children(content, "Layer"))
                    DrawObjects(graphics, layer);
            }

            private void DrawObjects(XGraphics graphics, XElement container)
            {
                foreach (XElement element in container.Elements())
                {
                    if ((string)element.Attribute("Visible") == "false")
                        continue;
                    switch (element.Name.LocalName)
                    {
                        case "PageBlock":
                            DrawObjects(graphics, element);
                            break;
                        case "TextObject":
                            Placed(graphics, element, () => DrawText(graphics, element));
                            break;
                        case "ImageObject":
                            Placed(graphics, element, () => DrawImage(graphics, element));
                            break;
                        case "PathObject":
                            Placed(graphics, element, () => DrawPath(graphics, element));
                            break;
                    }
                }
            }

            /// <summary>
            /// Draws an object in its own space: its CTM, then its boundary's origin.
            /// </summary>
            private static void Placed(XGraphics graphics, XElement element, Action draw)
            {
                double[] boundary = Numbers((string)element.Attribute("Boundary")) ?? new double[4];
                double[] ctm = Numbers((string)element.Attribute("CTM"));
                XGraphicsState state = graphics.Save();
                graphics.TranslateTransform(boundary[0], boundary[1]);
                if (ctm != null && ctm.Length == 6)
                    graphics.MultiplyTransform(new XMatrix(ctm[0], ctm[1], ctm[2], ctm[3], ctm[4], ctm[5]));
                draw();
                graphics.Restore(state);
            }

            private void DrawText(XGraphics graphics, XElement text)
            {
                double size = Number((string)text.Attribute("Size"), 3.5);
                string fontId = (string)text.Attribute("Font") ?? string.Empty;
                _fonts.TryGetValue(fontId, out XElement font);
                string family = _fontFaces.TryGetValue(fontId, out string face) ? face
                    : (string)font?.Attribute("FamilyName") ?? (string)font?.Attribute("FontName") ?? "SimSun";
                XFontStyleEx style = ((string)text.Attribute("Weight") is string weight && int.TryParse(weight, out int w) && w >= 600) || (string)font?.Attribute("Bold") == "true"
                    ? XFontStyleEx.Bold : XFontStyleEx.Regular;
                if ((string)text.Attribute("Italic") == "true" || (string)font?.Attribute("Italic") == "true")
                    style |= XFontStyleEx.Italic;
                var xfont = new XFont(family, size, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
                XBrush brush = new XSolidBrush(Color(Child(text, "FillColor"), XColors.Black));
                double x = 0, y = 0;
                foreach (XElement code in Children(text, "TextCode"))
                {
                    x = Number((string)code.Attribute("X"), x);
                    y = Number((string)code.Attribute("Y"), y);
                    string value = code.Value;
                    List<double> dx = Deltas((string)code.Attribute("DeltaX")), dy = Deltas((string)code.Attribute("DeltaY"));
                    if (dx.Count == 0 && dy.Count == 0)
                    {
                        graphics.DrawString(value, xfont, brush, x, y, XStringFormats.BaseLineLeft);
                        continue;
                    }
                    // Each character at its own place: the deltas are the steps between them.
                    double cx = x, cy = y;
                    for (int i = 0; i < value.Length; i++)
                    {
                        int length = char.IsHighSurrogate(value[i]) && i + 1 < value.Length ? 2 : 1;
                        string character = value.Substring(i, length);
                        graphics.DrawString(character, xfont, brush, cx, cy, XStringFormats.BaseLineLeft);
                        int step = i;
                        i += length - 1;
                        // Past the given steps, horizontal text goes on by the glyph's own width.
                        cx += step < dx.Count ? dx[step] : dy.Count == 0 ? graphics.MeasureString(character, xfont).Width : 0;
                        cy += step < dy.Count ? dy[step] : 0;
                    }
                }
            }

            private void DrawImage(XGraphics graphics, XElement image)
            {
                if (!_media.TryGetValue((string)image.Attribute("ResourceID") ?? string.Empty, out string location))
                    return;
                byte[] data = Bytes(location);
                if (data == null)
                    return;
                using (var stream = new MemoryStream(data))
                using (XImage picture = XImage.FromStream(stream))
                {
                    // With a CTM the image fills the unit square it maps; without one, the boundary.
                    double[] boundary = Numbers((string)image.Attribute("Boundary")) ?? new double[4];
                    if (image.Attribute("CTM") != null)
                        graphics.DrawImage(picture, 0, 0, 1, 1);
                    else
                        graphics.DrawImage(picture, 0, 0, boundary[2], boundary[3]);
                }
            }

            private void DrawPath(XGraphics graphics, XElement pathObject)
            {
                string[] tokens = (Child(pathObject, "AbbreviatedData")?.Value ?? string.Empty)
                    .Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                var path = new XGraphicsPath { FillMode = (string)pathObject.Attribute("Rule") == "Even-Odd" ? XFillMode.Alternate : XFillMode.Winding };
                XPoint current = default, start = default;
                for (int i = 0; i < tokens.Length; i++)
                {
                    XPoint Next() => new XPoint(Number(tokens[++i], 0), Number(tokens[++i], 0));
                    switch (tokens[i])
                    {
                        case "S":
                        case "M":
                            path.StartFigure();
                            current = start = Next();
                            break;
                        case "L":
                        {
                            XPoint to = Next();
                            path.AddLine(current, to);
                            current = to;
                            break;
                        }
                        case "Q":
                        {
                            XPoint control = Next(), to = Next();
                            path.AddBezier(current,
                                new XPoint(current.X + 2.0 / 3 * (control.X - current.X), current.Y + 2.0 / 3 * (control.Y - current.Y)),
                                new XPoint(to.X + 2.0 / 3 * (control.X - to.X), to.Y + 2.0 / 3 * (control.Y - to.Y)), to);
                            current = to;
                            break;
                        }
                        case "B":
                        {
                            XPoint c1 = Next(), c2 = Next(), to = Next();
                            path.AddBezier(current, c1, c2, to);
                            current = to;
                            break;
                        }
                        case "A":
                        {
                            i += 5;
                            XPoint to = Next();
                            path.AddLine(current, to);
                            current = to;
                            break;
                        }
                        case "C":
                            path.CloseFigure();
                            current = start;
                            break;
                    }
                }
                bool stroke = (string)pathObject.Attribute("Stroke") != "false";
                bool fill = (string)pathObject.Attribute("Fill") == "true";
                XPen pen = stroke ? new XPen(Color(Child(pathObject, "StrokeColor"), XColors.Black), Number((string)pathObject.Attribute("LineWidth"), 0.353)) : null;
                XBrush brush = fill ? new XSolidBrush(Color(Child(pathObject, "FillColor"), XColors.Transparent)) : null;
                if (pen != null && brush != null)
                    graphics.DrawPath(pen, brush, path);
                else if (pen != null)
                    graphics.DrawPath(pen, path);
                else if (brush != null)
                    graphics.DrawPath(brush, path);
            }

            /// <summary>
            /// An OFD colour: "r g b" (decimal or #hex) with Alpha 0-255.
            /// </summary>
            private static XColor Color(XElement color, XColor fallback)
            {
                string value = (string)color?.Attribute("Value");
                if (string.IsNullOrWhiteSpace(value))
                    return fallback;
                int[] rgb = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(t => t.StartsWith("#") ? int.Parse(t.Substring(1), NumberStyles.HexNumber) : (int)Number(t, 0)).ToArray();
                if (rgb.Length == 1)
                    rgb = new[] { rgb[0], rgb[0], rgb[0] };
                if (rgb.Length < 3)
                    return fallback;
                int alpha = (int)Number((string)color.Attribute("Alpha"), 255);
                return XColor.FromArgb(alpha, rgb[0], rgb[1], rgb[2]);
            }

            /// <summary>
            /// DeltaX/DeltaY: steps, where "g N v" stands for N steps of v.
            /// </summary>
            private static List<double> Deltas(string text)
            {
                var steps = new List<double>();
                string[] tokens = (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (tokens[i] == "g" && i + 2 < tokens.Length)
                    {
                        steps.AddRange(Enumerable.Repeat(Number(tokens[i + 2], 0), (int)Number(tokens[i + 1], 0)));
                        i += 2;
                    }
                    else
                        steps.Add(Number(tokens[i], 0));
                }
                return steps;
            }

            private XElement Load(string location)
            {
                byte[] data = Bytes(location);
                if (data == null)
                    return null;
                using (var stream = new MemoryStream(data))
                    return XDocument.Load(stream).Root;
            }

            private byte[] Bytes(string location)
            {
                ZipArchiveEntry entry = _zip.GetEntry(location)
                    ?? _zip.Entries.FirstOrDefault(e => string.Equals(e.FullName.Replace('\\', '/'), location, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    return null;
                using (Stream stream = entry.Open())
                using (var copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    return copy.ToArray();
                }
            }

            /// <summary>
            /// A location inside the package: from its root when it starts with "/", else from
            /// baseDir; "." and ".." are followed.
            /// </summary>
            private static string Resolve(string baseDir, string location)
            {
                location = location.Replace('\\', '/');
                string joined = location.StartsWith("/") ? location : baseDir + "/" + location;
                var parts = new List<string>();
                foreach (string part in joined.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (part == "..")
                    {
                        if (parts.Count > 0)
                            parts.RemoveAt(parts.Count - 1);
                    }
                    else if (part != ".")
                        parts.Add(part);
                }
                return string.Join("/", parts);
            }

            private static string Directory(string location)
            {
                int slash = location.LastIndexOf('/');
                return slash < 0 ? string.Empty : location.Substring(0, slash);
            }

            private static XElement Child(XElement parent, string name) => Children(parent, name).FirstOrDefault();

            private static IEnumerable<XElement> Children(XElement parent, string name)
            {
                return parent?.Elements().Where(e => e.Name.LocalName == name) ?? Enumerable.Empty<XElement>();
            }

            private static double[] Numbers(string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return null;
                double[] numbers = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => Number(t, 0)).ToArray();
                return numbers.Length >= 4 ? numbers : null;
            }

            private static double Number(string text, double fallback)
            {
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : fallback;
            }
        }
    }
}
