// Stand-in for the outside library SharpVectors, which no registry serves: FileSvgReader reads an
// SVG file into a WPF DrawingGroup. Written from its caller (WpfDrawingPdfWriter, which maps the
// drawing to PDF), it reads what such pages hold: svg, g, a, use/symbol/defs, path, rect, circle,
// ellipse, line, polyline, polygon, image, text/tspan, clip-path, linear and radial gradients,
// transforms, opacity, fill and stroke with their properties (as attributes or in style="").
// Text becomes glyph runs. Anything else is left out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using SharpVectors.Renderers.Utils;
using SharpVectors.Renderers.Wpf;

namespace SharpVectors.Converters
{
    public sealed class FileSvgReader : IDisposable
    {
        private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";
        private static readonly XNamespace XLink = "http://www.w3.org/1999/xlink";

        private static readonly string[] Inherited =
        {
            "fill", "fill-opacity", "fill-rule", "stroke", "stroke-width", "stroke-opacity", "stroke-linecap",
            "stroke-linejoin", "stroke-miterlimit", "stroke-dasharray", "color", "font-family", "font-size",
            "font-weight", "font-style", "clip-rule", "visibility",
        };

        /// <summary>
        /// The settings are stored but never read in this stub, so options such as TextAsGeometry
        /// change nothing here, unlike SharpVectors, whose renderer follows the WpfDrawingSettings
        /// it is given.
        /// </summary>
        private readonly WpfDrawingSettings _settings;
        private readonly Dictionary<string, XElement> _ids = new Dictionary<string, XElement>();
        private string _baseDirectory;
        private int _useDepth;
        private const int MaxUseDepth = 32;

        public FileSvgReader(WpfDrawingSettings settings, bool isEmbedded)
        {
            _settings = settings ?? new WpfDrawingSettings();
            IsEmbedded = isEmbedded;
        }

        /// <summary>
        /// Whether the drawing is meant to be embedded in another one rather than saved.
        /// </summary>
        public bool IsEmbedded { get; }

        /// <summary>
        /// The drawing of the SVG file, frozen where it can be; null when the file is not a readable SVG.
        /// </summary>
        public DrawingGroup Read(string svgFileName)
        {
            if (!File.Exists(svgFileName))
                throw new FileNotFoundException("SVG file not found.", svgFileName);
            _ids.Clear();
            _baseDirectory = Path.GetDirectoryName(Path.GetFullPath(svgFileName));
            try
            {
                XDocument document;
                var xmlSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(svgFileName, xmlSettings))
                    document = XDocument.Load(reader);
                XElement root = document.Root;
                if (root == null || root.Name != Svg + "svg")
                    return null;
                foreach (XElement element in root.DescendantsAndSelf())
                {
                    string id = (string)element.Attribute("id");
                    if (!string.IsNullOrEmpty(id) && !_ids.ContainsKey(id))
                        _ids.Add(id, element);
                }
                var result = new DrawingGroup();
                Drawing drawing = RenderSvg(root, new Dictionary<string, string>(), isRoot: true);
                if (drawing != null)
                    result.Children.Add(drawing);
                if (result.CanFreeze)
                    result.Freeze();
                return result;
            }
            catch (Exception ex) when (ex is XmlException || ex is FormatException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            _ids.Clear();
        }

        private Drawing RenderSvg(XElement svg, Dictionary<string, string> parentStyle, bool isRoot)
        {
            var style = Cascade(svg, parentStyle);
            var group = new DrawingGroup();
            RenderChildren(svg, style, group);
            Matrix matrix = Matrix.Identity;
            string[] viewBox = Numbers((string)svg.Attribute("viewBox"));
            if (viewBox.Length == 4)
            {
                double minX = ParseDouble(viewBox[0]), minY = ParseDouble(viewBox[1]);
                double vbWidth = ParseDouble(viewBox[2]), vbHeight = ParseDouble(viewBox[3]);
                double width = Length(svg, "width", vbWidth), height = Length(svg, "height", vbHeight);
                if (vbWidth > 0 && vbHeight > 0)
                {
                    double sx = width / vbWidth, sy = height / vbHeight;
                    bool stretch = ((string)svg.Attribute("preserveAspectRatio") ?? string.Empty).Trim() == "none";
                    if (!stretch)
                        sx = sy = Math.Min(sx, sy);
                    matrix.Translate(-minX, -minY);
                    matrix.Scale(sx, sy);
                    matrix.Translate((width - vbWidth * sx) / 2, (height - vbHeight * sy) / 2);
                }
            }
            if (!isRoot)
                matrix.Translate(Length(svg, "x", 0), Length(svg, "y", 0));
            if (!matrix.IsIdentity)
                group.Transform = new MatrixTransform(matrix);
            return group;
        }

        private void RenderChildren(XElement parent, Dictionary<string, string> style, DrawingGroup group)
        {
            foreach (XElement child in parent.Elements())
            {
                Drawing drawing = Render(child, style);
                if (drawing != null)
                    group.Children.Add(drawing);
            }
        }

        private Drawing Render(XElement element, Dictionary<string, string> parentStyle)
        {
            if (element.Name.Namespace != Svg)
                return null;
            var style = Cascade(element, parentStyle);
            if (Get(style, "display") == "none")
                return null;
            Drawing content;
            switch (element.Name.LocalName)
            {
                case "svg":
                    content = RenderSvg(element, parentStyle, isRoot: false);
                    break;
                case "g":
                case "a":
                {
                    var group = new DrawingGroup();
                    RenderChildren(element, style, group);
                    content = group;
                    break;
                }
                case "use":
                    content = RenderUse(element, style);
                    break;
                case "image":
                    content = RenderImage(element);
                    break;
                case "text":
                    content = RenderText(element, style);
                    break;
                default:
                {
                    Geometry geometry = ShapeGeometry(element, style);
                    content = geometry == null || Get(style, "visibility") == "hidden" ? null : Paint(geometry, style);
                    break;
                }
            }
            return content == null ? null : Wrap(element, content, style);
        }

        /// <summary>
        /// Puts the element's transform, opacity and clip around its drawing: the clip sits inside
        /// the transform, in the element's own coordinates.
        /// </summary>
        private Drawing Wrap(XElement element, Drawing content, Dictionary<string, string> style)
        {
            double opacity = Opacity(Get(style, "opacity"));
            Geometry clip = ClipGeometry(Get(style, "clip-path"));
            if (opacity < 1 || clip != null)
            {
                var inner = new DrawingGroup { Opacity = opacity, ClipGeometry = clip };
                inner.Children.Add(content);
                content = inner;
            }
            string transform = (string)element.Attribute("transform");
            if (!string.IsNullOrWhiteSpace(transform))
            {
                var outer = new DrawingGroup { Transform = new MatrixTransform(ParseTransform(transform)) };
                outer.Children.Add(content);
                content = outer;
            }
            return content;
        }

        private Drawing RenderUse(XElement use, Dictionary<string, string> style)
        {
            XElement target = Reference(Href(use));
            // A use inside what it refers to, or a chain of uses that comes back, is drawn no deeper.
            if (target == null || use.AncestorsAndSelf().Contains(target) || _useDepth >= MaxUseDepth)
                return null;
            var group = new DrawingGroup();
            _useDepth++;
            try
            {
                if (target.Name == Svg + "symbol")
                    RenderChildren(target, Cascade(target, style), group);
                else
                {
                    Drawing drawing = Render(target, style);
                    if (drawing != null)
                        group.Children.Add(drawing);
                }
            }
            finally
            {
                _useDepth--;
            }
            double x = Length(use, "x", 0), y = Length(use, "y", 0);
            if (x != 0 || y != 0)
                group.Transform = new TranslateTransform(x, y);
            return group;
        }

        private Drawing RenderImage(XElement image)
        {
            string href = Href(image);
            double width = Length(image, "width", 0), height = Length(image, "height", 0);
            if (string.IsNullOrEmpty(href) || width <= 0 || height <= 0)
                return null;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            if (href.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            {
                int comma = href.IndexOf(',');
                if (comma < 0 || href.LastIndexOf(";base64", comma, StringComparison.OrdinalIgnoreCase) < 0)
                    return null;
                bitmap.StreamSource = new MemoryStream(Convert.FromBase64String(href.Substring(comma + 1)));
            }
            else
            {
                string path = Uri.TryCreate(href, UriKind.Absolute, out Uri uri) && uri.IsFile ? uri.LocalPath : Path.Combine(_baseDirectory, href);
                if (!File.Exists(path))
                    return null;
                bitmap.UriSource = new Uri(path);
            }
            bitmap.EndInit();
            bitmap.Freeze();
            return new ImageDrawing(bitmap, new Rect(Length(image, "x", 0), Length(image, "y", 0), width, height));
        }

        /// <summary>
        /// The text of a text element and its tspans, each run at its own x/y or after the one
        /// before, drawn as glyph runs.
        /// </summary>
        private Drawing RenderText(XElement text, Dictionary<string, string> style)
        {
            var visual = new DrawingVisual();
            double x = Length(text, "x", 0), y = Length(text, "y", 0);
            using (DrawingContext context = visual.RenderOpen())
            {
                foreach (XNode node in text.Nodes())
                {
                    var runStyle = style;
                    string content;
                    if (node is XText plain)
                        content = plain.Value;
                    else if (node is XElement span && span.Name == Svg + "tspan")
                    {
                        runStyle = Cascade(span, style);
                        content = span.Value;
                        x = Length(span, "x", x);
                        y = Length(span, "y", y);
                    }
                    else
                        continue;
                    content = content.Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
                    if (content.Trim().Length == 0)
                        continue;
                    Brush brush = MakeBrush(Get(runStyle, "fill") ?? "black", Opacity(Get(runStyle, "fill-opacity")), runStyle) ?? Brushes.Transparent;
                    var typeface = new Typeface(
                        new FontFamily(Get(runStyle, "font-family")?.Replace("'", string.Empty).Replace("\"", string.Empty) ?? "Arial"),
                        Get(runStyle, "font-style") == "italic" ? FontStyles.Italic : FontStyles.Normal,
                        Get(runStyle, "font-weight") is string weight && (weight == "bold" || (int.TryParse(weight, out int w) && w >= 600)) ? FontWeights.Bold : FontWeights.Normal,
                        FontStretches.Normal);
                    double size = ParseLength(Get(runStyle, "font-size"), 16);
                    var formatted = new FormattedText(content, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, size, brush, 1.0);
                    context.DrawText(formatted, new Point(x, y - formatted.Baseline));
                    x += formatted.WidthIncludingTrailingWhitespace;
                }
            }
            return visual.Drawing;
        }

        private Geometry ShapeGeometry(XElement element, Dictionary<string, string> style)
        {
            FillRule fillRule = Get(style, "fill-rule") == "evenodd" ? FillRule.EvenOdd : FillRule.Nonzero;
            switch (element.Name.LocalName)
            {
                case "path":
                    return SvgPathParser.Parse((string)element.Attribute("d"), fillRule);
                case "rect":
                {
                    double width = Length(element, "width", 0), height = Length(element, "height", 0);
                    if (width <= 0 || height <= 0)
                        return null;
                    double rx = Length(element, "rx", -1), ry = Length(element, "ry", -1);
                    rx = rx < 0 ? Math.Max(ry, 0) : rx;
                    ry = ry < 0 ? rx : ry;
                    return new RectangleGeometry(new Rect(Length(element, "x", 0), Length(element, "y", 0), width, height), Math.Min(rx, width / 2), Math.Min(ry, height / 2));
                }
                case "circle":
                {
                    double r = Length(element, "r", 0);
                    return r <= 0 ? null : new EllipseGeometry(new Point(Length(element, "cx", 0), Length(element, "cy", 0)), r, r);
                }
                case "ellipse":
                {
                    double rx = Length(element, "rx", 0), ry = Length(element, "ry", 0);
                    return rx <= 0 || ry <= 0 ? null : new EllipseGeometry(new Point(Length(element, "cx", 0), Length(element, "cy", 0)), rx, ry);
                }
                case "line":
                    return new LineGeometry(new Point(Length(element, "x1", 0), Length(element, "y1", 0)), new Point(Length(element, "x2", 0), Length(element, "y2", 0)));
                case "polyline":
                case "polygon":
                {
                    string points = (string)element.Attribute("points");
                    if (string.IsNullOrWhiteSpace(points))
                        return null;
                    // Pairs after a moveto are linetos.
                    return SvgPathParser.Parse("M" + points + (element.Name.LocalName == "polygon" ? "Z" : string.Empty), fillRule);
                }
                default:
                    return null;
            }
        }

        private Drawing Paint(Geometry geometry, Dictionary<string, string> style)
        {
            Brush fill = MakeBrush(Get(style, "fill") ?? "black", Opacity(Get(style, "fill-opacity")), style);
            Brush strokeBrush = MakeBrush(Get(style, "stroke") ?? "none", Opacity(Get(style, "stroke-opacity")), style);
            Pen pen = null;
            double strokeWidth = ParseLength(Get(style, "stroke-width"), 1);
            if (strokeBrush != null && strokeWidth > 0)
            {
                pen = new Pen(strokeBrush, strokeWidth) { MiterLimit = ParseLength(Get(style, "stroke-miterlimit"), 4) };
                PenLineCap cap = Get(style, "stroke-linecap") == "round" ? PenLineCap.Round : Get(style, "stroke-linecap") == "square" ? PenLineCap.Square : PenLineCap.Flat;
                pen.StartLineCap = pen.EndLineCap = pen.DashCap = cap;
                string join = Get(style, "stroke-linejoin");
                pen.LineJoin = join == "round" ? PenLineJoin.Round : join == "bevel" ? PenLineJoin.Bevel : PenLineJoin.Miter;
                string dashArray = Get(style, "stroke-dasharray");
                double[] dashes = dashArray == "none" ? new double[0] : Numbers(dashArray).Select(n => ParseLength(n, 0) / strokeWidth).ToArray();
                if (dashes.Length > 0 && dashes.Any(d => d > 0))
                    pen.DashStyle = new DashStyle(dashes.Length % 2 == 0 ? dashes : dashes.Concat(dashes), 0);
            }
            if (fill == null && pen == null)
                return null;
            return new GeometryDrawing(fill, pen, geometry);
        }

        private Brush MakeBrush(string paint, double opacity, Dictionary<string, string> style)
        {
            paint = paint.Trim();
            if (paint == "none" || paint == "transparent")
                return null;
            if (paint.StartsWith("url(", StringComparison.Ordinal))
            {
                Brush gradient = Gradient(Reference(UrlId(paint)));
                if (gradient != null)
                {
                    gradient.Opacity = opacity;
                    return gradient;
                }
                // A missing reference falls back to the colour given after it, if any.
                paint = paint.Substring(paint.IndexOf(')') + 1).Trim();
                if (paint.Length == 0)
                    return null;
            }
            if (paint == "currentColor")
                paint = Get(style, "color") ?? "black";
            var brush = new SolidColorBrush(ParseColor(paint)) { Opacity = opacity };
            brush.Freeze();
            return brush;
        }

        private Brush Gradient(XElement element)
        {
            if (element == null || (element.Name != Svg + "linearGradient" && element.Name != Svg + "radialGradient"))
                return null;
            // Stops may come from a gradient this one refers to.
            XElement stopsOwner = element;
            for (int depth = 0; depth < 8 && !stopsOwner.Elements(Svg + "stop").Any(); depth++)
            {
                XElement next = Reference(Href(stopsOwner));
                if (next == null)
                    break;
                stopsOwner = next;
            }
            var stops = new GradientStopCollection();
            foreach (XElement stop in stopsOwner.Elements(Svg + "stop"))
            {
                var stopStyle = Cascade(stop, new Dictionary<string, string>());
                Color color = ParseColor(Get(stopStyle, "stop-color") ?? "black");
                color.A = (byte)Math.Round(color.A * Opacity(Get(stopStyle, "stop-opacity")));
                stops.Add(new GradientStop(color, Fraction((string)stop.Attribute("offset"), 0)));
            }
            bool userSpace = (string)element.Attribute("gradientUnits") == "userSpaceOnUse";
            GradientBrush brush;
            if (element.Name == Svg + "linearGradient")
            {
                brush = new LinearGradientBrush(stops,
                    new Point(Coordinate(element, "x1", 0, userSpace), Coordinate(element, "y1", 0, userSpace)),
                    new Point(Coordinate(element, "x2", 1, userSpace), Coordinate(element, "y2", 0, userSpace)));
            }
            else
            {
                double cx = Coordinate(element, "cx", 0.5, userSpace), cy = Coordinate(element, "cy", 0.5, userSpace), r = Coordinate(element, "r", 0.5, userSpace);
                brush = new RadialGradientBrush(stops)
                {
                    Center = new Point(cx, cy),
                    GradientOrigin = new Point(Coordinate(element, "fx", cx, userSpace), Coordinate(element, "fy", cy, userSpace)),
                    RadiusX = r,
                    RadiusY = r,
                };
            }
            brush.MappingMode = userSpace ? BrushMappingMode.Absolute : BrushMappingMode.RelativeToBoundingBox;
            string spread = (string)element.Attribute("spreadMethod");
            brush.SpreadMethod = spread == "reflect" ? GradientSpreadMethod.Reflect : spread == "repeat" ? GradientSpreadMethod.Repeat : GradientSpreadMethod.Pad;
            string transform = (string)element.Attribute("gradientTransform");
            if (!string.IsNullOrWhiteSpace(transform))
            {
                var matrix = new MatrixTransform(ParseTransform(transform));
                if (userSpace)
                    brush.Transform = matrix;
                else
                    brush.RelativeTransform = matrix;
            }
            return brush;
        }

        private Geometry ClipGeometry(string clipPath)
        {
            XElement clip = Reference(UrlId(clipPath));
            if (clip == null || clip.Name != Svg + "clipPath")
                return null;
            var group = new GeometryGroup();
            var clipStyle = Cascade(clip, new Dictionary<string, string>());
            foreach (XElement child in clip.Elements())
            {
                XElement shape = child.Name == Svg + "use" ? Reference(Href(child)) : child;
                if (shape == null)
                    continue;
                var shapeStyle = Cascade(shape, clipStyle);
                if (Get(shapeStyle, "clip-rule") == "evenodd")
                    shapeStyle["fill-rule"] = "evenodd";
                Geometry geometry = ShapeGeometry(shape, shapeStyle);
                if (geometry == null)
                    continue;
                Matrix matrix = ParseTransform((string)shape.Attribute("transform"));
                if (child != shape)
                    matrix.Append(ParseTransform((string)child.Attribute("transform")));
                if (!matrix.IsIdentity)
                {
                    geometry = geometry.Clone();
                    geometry.Transform = new MatrixTransform(matrix);
                }
                group.Children.Add(geometry);
            }
            string transform = (string)clip.Attribute("transform");
            if (!string.IsNullOrWhiteSpace(transform))
                group.Transform = new MatrixTransform(ParseTransform(transform));
            group.Freeze();
            return group;
        }

        /// <summary>
        /// The element's style: the inherited properties of its parent, then its presentation
        /// attributes, then its style="" declarations.
        /// </summary>
        private static Dictionary<string, string> Cascade(XElement element, Dictionary<string, string> parent)
        {
            var style = new Dictionary<string, string>();
            foreach (string name in Inherited)
            {
                if (parent.TryGetValue(name, out string value))
                    style[name] = value;
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.Name.Namespace == XNamespace.None && attribute.Name.LocalName != "style")
                    style[attribute.Name.LocalName] = attribute.Value.Trim();
            }
            foreach (string declaration in ((string)element.Attribute("style") ?? string.Empty).Split(';'))
            {
                int colon = declaration.IndexOf(':');
                if (colon > 0)
                    style[declaration.Substring(0, colon).Trim()] = declaration.Substring(colon + 1).Trim();
            }
            return style;
        }

        private static string Get(Dictionary<string, string> style, string name)
        {
            return style.TryGetValue(name, out string value) && value != "inherit" ? value : null;
        }

        private XElement Reference(string id)
        {
            return id != null && _ids.TryGetValue(id, out XElement element) ? element : null;
        }

        private static string Href(XElement element)
        {
            string href = (string)element.Attribute(XLink + "href") ?? (string)element.Attribute("href");
            return href != null && href.StartsWith("#", StringComparison.Ordinal) ? href.Substring(1) : href;
        }

        private static string UrlId(string url)
        {
            if (string.IsNullOrEmpty(url) || !url.StartsWith("url(", StringComparison.Ordinal))
                return null;
            int end = url.IndexOf(')');
            return end < 0 ? null : url.Substring(4, end - 4).Trim().Trim('\'', '"').TrimStart('#');
        }

        private static Matrix ParseTransform(string text)
        {
            Matrix result = Matrix.Identity;
            if (string.IsNullOrWhiteSpace(text))
                return result;
            foreach (string part in text.Split(new[] { ')' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int open = part.IndexOf('(');
                if (open < 0)
                    continue;
                string name = part.Substring(0, open).Trim().TrimStart(',').Trim();
                double[] a = Numbers(part.Substring(open + 1)).Select(ParseDouble).ToArray();
                var m = Matrix.Identity;
                switch (name)
                {
                    case "matrix" when a.Length == 6:
                        m = new Matrix(a[0], a[1], a[2], a[3], a[4], a[5]);
                        break;
                    case "translate" when a.Length >= 1:
                        m.Translate(a[0], a.Length > 1 ? a[1] : 0);
                        break;
                    case "scale" when a.Length >= 1:
                        m.Scale(a[0], a.Length > 1 ? a[1] : a[0]);
                        break;
                    case "rotate" when a.Length >= 1:
                        m.RotateAt(a[0], a.Length > 2 ? a[1] : 0, a.Length > 2 ? a[2] : 0);
                        break;
                    case "skewX" when a.Length == 1:
                        m = new Matrix(1, 0, Math.Tan(a[0] * Math.PI / 180), 1, 0, 0);
                        break;
                    case "skewY" when a.Length == 1:
                        m = new Matrix(1, Math.Tan(a[0] * Math.PI / 180), 0, 1, 0, 0);
                        break;
                    default:
                        throw new FormatException($"Unknown transform '{part})'.");
                }
                // The rightmost transform applies first.
                result = Matrix.Multiply(m, result);
            }
            return result;
        }

        private static Color ParseColor(string text)
        {
            text = text.Trim();
            if (text.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = text.Substring(text.IndexOf('(') + 1).TrimEnd(')').Split(',');
                byte Channel(string p) => p.Trim().EndsWith("%")
                    ? (byte)Math.Round(Math.Max(0, Math.Min(100, ParseDouble(p.Trim().TrimEnd('%')))) * 2.55)
                    : (byte)Math.Max(0, Math.Min(255, Math.Round(ParseDouble(p))));
                byte alpha = parts.Length > 3 ? (byte)Math.Round(Opacity(parts[3]) * 255) : (byte)255;
                return Color.FromArgb(alpha, Channel(parts[0]), Channel(parts[1]), Channel(parts[2]));
            }
            if (text.Length == 4 && text[0] == '#')
                text = new string(new[] { '#', text[1], text[1], text[2], text[2], text[3], text[3] });
            // Hex forms and the named colours are WPF's own.
            return (Color)ColorConverter.ConvertFromString(text);
        }

        private static double Opacity(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 1;
            return Math.Max(0, Math.Min(1, Fraction(text, 1)));
        }

        /// <summary>
        /// A number, or a percentage as a fraction.
        /// </summary>
        private static double Fraction(string text, double fallback)
        {
            if (string.IsNullOrWhiteSpace(text))
                return fallback;
            text = text.Trim();
            return text.EndsWith("%") ? ParseDouble(text.TrimEnd('%')) / 100 : ParseDouble(text);
        }

        /// <summary>
        /// A gradient coordinate: user units in user space, else a fraction of the bounding box.
        /// </summary>
        private static double Coordinate(XElement element, string name, double fallback, bool userSpace)
        {
            string text = (string)element.Attribute(name);
            if (string.IsNullOrWhiteSpace(text))
                return fallback;
            return userSpace ? ParseLength(text, fallback) : Fraction(text, fallback);
        }

        /// <summary>
        /// A length attribute; of a list (as tspan x="1 2 3" gives), the first.
        /// </summary>
        private static double Length(XElement element, string name, double fallback)
        {
            return ParseLength(Numbers((string)element.Attribute(name)).FirstOrDefault(), fallback);
        }

        /// <summary>
        /// A length in user units (px); pt, pc, mm, cm and in are converted, and a percentage,
        /// which needs a viewport this reader does not track, gives the fallback.
        /// </summary>
        private static double ParseLength(string text, double fallback)
        {
            if (string.IsNullOrWhiteSpace(text))
                return fallback;
            text = text.Trim();
            // In this stub a percentage length always gives the fallback, so width="100%" on the
            // root gives the viewBox size and x="50%" gives 0. SharpVectors instead resolves
            // percentages against the viewport.
            if (text.EndsWith("%"))
                return fallback;
            string[] units = { "px", "pt", "pc", "mm", "cm", "in", "em" };
            double[] factors = { 1, 96 / 72.0, 16, 96 / 25.4, 96 / 2.54, 96, 16 };
            for (int i = 0; i < units.Length; i++)
            {
                if (text.EndsWith(units[i], StringComparison.Ordinal))
                    return ParseDouble(text.Substring(0, text.Length - 2)) * factors[i];
            }
            return ParseDouble(text);
        }

        private static double ParseDouble(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string[] Numbers(string text)
        {
            return string.IsNullOrWhiteSpace(text)
                ? new string[0]
                : text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
