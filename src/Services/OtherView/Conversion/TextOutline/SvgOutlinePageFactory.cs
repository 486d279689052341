/*
 * Turns one PDF page into SVG markup for the outline converter. PdfPig calls SvgOutlinePageFactory
 * for each requested page, and the factory passes the page's operations to a new
 * SvgOutlineStreamProcessor. The processor gathers path commands in page space and writes each
 * painted path, glyph outline and image as an SVG element. It then wraps them in a root group that
 * flips y and scales points to pixels. Glyph outlines come from the PDF's font first and from
 * installed system fonts through SystemFontGlyphs otherwise; a visible glyph with no outline in
 * either place throws, which stops the conversion. Clipping is a chain of clipPath elements whose
 * current id is saved and restored with the graphics state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Fonts;
using UglyToad.PdfPig.Fonts.TrueType;
using UglyToad.PdfPig.Fonts.TrueType.Parser;
using UglyToad.PdfPig.Geometry;
using UglyToad.PdfPig.Graphics;
using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Graphics.Core;
using UglyToad.PdfPig.Graphics.Operations;
using UglyToad.PdfPig.Outline.Destinations;
using UglyToad.PdfPig.Parser;
using UglyToad.PdfPig.PdfFonts;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.XObjects;

namespace PDFConverter.Services.OtherView.Conversion.TextOutline
{
	/// <summary>
	/// One PDF page as SVG markup, with its visible size in points.
	/// </summary>
	internal sealed class SvgOutlinePageMarkup
	{
		public SvgOutlinePageMarkup(string svg, double width, double height)
		{
			Svg = svg;
			Width = width;
			Height = height;
		}

		public string Svg { get; }

		public double Width { get; }

		public double Height { get; }
	}

	/// <summary>
	/// PdfPig page factory that turns a page into SVG: paths stay paths, every glyph becomes its
	/// outline path, images are embedded as data URIs. PdfPig creates it through
	/// PdfDocument.AddPageFactory, which needs this exact constructor.
	/// </summary>
	internal sealed class SvgOutlinePageFactory : BasePageFactory<SvgOutlinePageMarkup>
	{
		/// <summary>
		/// PdfPig builds the factory through AddPageFactory and the arguments go straight to the
		/// base class; ProcessPage later reads them back through the base properties.
		/// </summary>
		public SvgOutlinePageFactory(
			IPdfTokenScanner pdfScanner,
			IResourceStore resourceStore,
			ILookupFilterProvider filterProvider,
			IPageContentParser pageContentParser,
			ParsingOptions parsingOptions)
			: base(pdfScanner, resourceStore, filterProvider, pageContentParser, parsingOptions)
		{
		}

		/// <summary>
		/// PdfPig calls this for each GetPage request with the page's parsed operations. A new
		/// processor per call keeps the SVG buffers, clip ids and path state from carrying over to
		/// the next page.
		/// </summary>
		protected override SvgOutlinePageMarkup ProcessPage(
			int pageNumber,
			DictionaryToken dictionary,
			NamedDestinations namedDestinations,
			MediaBox mediaBox,
			CropBox cropBox,
			UserSpaceUnit userSpaceUnit,
			PageRotationDegrees rotation,
			TransformationMatrix initialMatrix,
			IReadOnlyList<IGraphicsStateOperation> operations)
		{
			SvgOutlineStreamProcessor processor = new (
				pageNumber,
				ResourceStore,
				PdfScanner,
				PageContentParser,
				FilterProvider,
				cropBox,
				userSpaceUnit,
				rotation,
				initialMatrix,
				ParsingOptions);
			return processor.Process(pageNumber, operations);
		}
	}

	/// <summary>
	/// Outlines for fonts the PDF does not embed (the standard 14 fonts and the like), taken from
	/// the installed font with the same metrics: Helvetica from Arial, Times from Times New Roman,
	/// Courier from Courier New; SimHei covers characters those fonts lack.
	/// </summary>
	internal static class SystemFontGlyphs
	{
		/// <summary>
		/// Shared by all threads and keyed by file name without regard to case. A missing or
		/// unreadable font is cached as null, so its file is not probed again.
		/// </summary>
		static readonly ConcurrentDictionary<string, TrueTypeFont?> LoadedFonts = new (StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Tries each candidate file in order and returns the first outline found, scaled to the em
		/// square so it fits the same rendering matrix as a PDF font's outline. An empty unicode,
		/// or a character that no candidate maps to a glyph, gives false with an empty path.
		/// </summary>
		public static bool TryGetNormalisedPath(string? fontName, string unicode, out IReadOnlyList<PdfSubpath> path)
		{
			path = Array.Empty<PdfSubpath>();
			if (string.IsNullOrEmpty(unicode))
			{
				return false;
			}

			// The first character, or the first surrogate pair, of unicode gives the code point;
			// any further characters are not looked up.
			int codePoint = char.ConvertToUtf32(unicode, 0);
			foreach (string fileName in GetCandidateFileNames(fontName ?? string.Empty))
			{
				TrueTypeFont? systemFont = LoadedFonts.GetOrAdd(fileName, LoadFont);
				// Glyph index 0 is the missing-glyph slot, so it counts as not found; a font
				// without a Windows Unicode cmap also ends up at 0.
				int glyphIndex = systemFont?.WindowsUnicodeCMap?.CharacterCodeToGlyphIndex(codePoint) ?? 0;
				// The glyph index is already known, so the lambda gives it to TryGetPath and no
				// second lookup is made.
				if (systemFont is null
					|| glyphIndex == 0
					|| !systemFont.TryGetPath(codePoint, _ => glyphIndex, out IReadOnlyList<PdfSubpath> fontUnitsPath))
				{
					continue;
				}

				// Font units to the 1-unit em square that TryGetNormalisedPath gives.
				double scale = 1.0 / systemFont.GetUnitsPerEm();
				// For example, a font with 2048 units per em gives a scale of 1/2048, so a point
				// at 1024 font units lands at 0.5.
				TransformationMatrix toEm = TransformationMatrix.FromValues(scale, 0, 0, scale, 0, 0);
				path = fontUnitsPath.Select(subpath => toEm.Transform(subpath)).ToArray();
				return true;
			}

			return false;
		}

		/// <summary>
		/// For example, "Helvetica-BoldOblique" gives arialbi.ttf, arial.ttf, simhei.ttf.
		/// </summary>
		static IEnumerable<string> GetCandidateFileNames(string fontName)
		{
			// Courier wins over Times, and Times over Symbol, when a name holds more than one of
			// them; any other name, the empty one included, falls back to arial.
			string family = fontName.IndexOf("Courier", StringComparison.OrdinalIgnoreCase) >= 0 ? "cour"
				: fontName.IndexOf("Times", StringComparison.OrdinalIgnoreCase) >= 0 ? "times"
				: fontName.IndexOf("Symbol", StringComparison.OrdinalIgnoreCase) >= 0 ? "symbol"
				: "arial";
			bool bold = fontName.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0;
			bool italic = fontName.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0
				|| fontName.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0;
			// Bold and italic together give bi, then bold alone gives bd and italic alone gives i,
			// so "Times-Italic" probes timesi.ttf first.
			string style = bold && italic ? "bi" : bold ? "bd" : italic ? "i" : string.Empty;
			// No styled file is probed for symbol, so a bold Symbol name goes straight to
			// symbol.ttf.
			if (style.Length > 0 && family != "symbol")
			{
				yield return family + style + ".ttf";
			}

			yield return family + ".ttf";
			yield return "simhei.ttf";
		}

		/// <summary>
		/// Looks only in the system Fonts folder. A missing file or a listed parse failure gives
		/// null, and that null stays in the cache; other exceptions reach the caller.
		/// </summary>
		static TrueTypeFont? LoadFont(string fileName)
		{
			string fontPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), fileName);
			if (!File.Exists(fontPath))
			{
				return null;
			}

			try
			{
				return TrueTypeFontParser.Parse(new TrueTypeDataBytes(File.ReadAllBytes(fontPath)));
			}
			catch (Exception exception) when (exception is IOException || exception is InvalidOperationException || exception is InvalidFontFormatException)
			{
				// An unreadable font is skipped like a missing one.
				return null;
			}
		}
	}

	/// <summary>
	/// Writes the drawing operations of one page as SVG elements in page space (points, y up); the
	/// root group flips y and scales points to SVG pixels (96 per inch).
	/// </summary>
	internal sealed class SvgOutlineStreamProcessor : BaseStreamProcessor<SvgOutlinePageMarkup>
	{
		/// <summary>
		/// 72 points make one inch, 96 SVG pixels make one inch.
		/// </summary>
		const double PointToPixelScale = 96.0 / 72.0;

		/// <summary>
		/// _body gathers the page's elements in drawing order. _pathData holds the path that
		/// MoveTo, LineTo, the curves and Rectangle are building, until a painting operator or
		/// EndPath takes it and clears it.
		/// </summary>
		readonly StringBuilder _body = new ();
		readonly StringBuilder _pathData = new ();
		/// <summary>
		/// Saved _clipId values, pushed and popped with the graphics state, so a clip set inside q
		/// ... Q ends at the Q.
		/// </summary>
		readonly Stack<string?> _clipStack = new ();
		readonly double _width;
		readonly double _height;
		/// <summary>
		/// Id of the clipPath now in force, or null when there is none; every path and image
		/// written while it is set refers to it.
		/// </summary>
		string? _clipId;
		/// <summary>
		/// Numbers the clip ids within one page: clip1, clip2 and so on.
		/// </summary>
		int _nextClipId;
		/// <summary>
		/// Rule of a W or W* that is waiting for the next PaintPath; null when no clip is pending.
		/// </summary>
		FillingRule? _pendingClipRule;
		/// <summary>
		/// Last end point in page space. The v curve form needs it, and CloseSubpath moves it back
		/// to the subpath start.
		/// </summary>
		PdfPoint _currentPoint;
		PdfPoint _subpathStart;

		public SvgOutlineStreamProcessor(
			int pageNumber,
			IResourceStore resourceStore,
			IPdfTokenScanner pdfScanner,
			IPageContentParser pageContentParser,
			ILookupFilterProvider filterProvider,
			CropBox cropBox,
			UserSpaceUnit userSpaceUnit,
			PageRotationDegrees rotation,
			TransformationMatrix initialMatrix,
			ParsingOptions parsingOptions)
			: base(pageNumber, resourceStore, pdfScanner, pageContentParser, filterProvider, cropBox, userSpaceUnit, rotation, in initialMatrix, parsingOptions)
		{
			// The initial matrix already moves the crop box to the origin and applies the page
			// rotation, so the visible bounds give the drawn size.
			PdfRectangle visibleBounds = cropBox.GetVisibleBounds(rotation);
			// Abs keeps the size positive whatever the sign of the rotated bounds; these values
			// set the SVG size and the flip offset.
			_width = Math.Abs(visibleBounds.Width);
			_height = Math.Abs(visibleBounds.Height);
		}

		/// <summary>
		/// The page number is set for error messages and the states are cloned before the
		/// operations run. The SVG text is built only after every operation has written into _body.
		/// </summary>
		public override SvgOutlinePageMarkup Process(int pageNumberCurrent, IReadOnlyList<IGraphicsStateOperation> operations)
		{
			PageNumber = pageNumberCurrent;
			CloneAllStates();
			ProcessOperations(operations);

			StringBuilder svg = new ();
			// For a 612 by 792 point page the SVG is 816 by 1056 pixels and the group matrix is
			// (1.3333 0 0 -1.3333 0 1056), so page point (0, 792) maps to pixel (0, 0) at the top
			// left.
			svg.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"")
				.Append(Format(_width * PointToPixelScale)).Append("\" height=\"").Append(Format(_height * PointToPixelScale))
				.Append("\">\n<g transform=\"matrix(").Append(Format(PointToPixelScale)).Append(" 0 0 ")
				.Append(Format(-PointToPixelScale)).Append(" 0 ").Append(Format(_height * PointToPixelScale)).Append(")\">\n")
				.Append(_body)
				.Append("</g>\n</svg>\n");
			return new SvgOutlinePageMarkup(svg.ToString(), _width, _height);
		}

		/// <summary>
		/// The clip id is saved next to the base graphics state, so PopState can bring back the
		/// clip of the enclosing level.
		/// </summary>
		public override void PushState()
		{
			base.PushState();
			_clipStack.Push(_clipId);
		}

		public override void PopState()
		{
			base.PopState();
			// A Q with nothing saved leaves the current clip as it is.
			if (_clipStack.Count > 0)
			{
				_clipId = _clipStack.Pop();
			}
		}

		/// <summary>
		/// Each visible glyph becomes one path element in page coordinates, filled, stroked or both
		/// as the rendering mode's flags ask.
		/// </summary>
		public override void RenderGlyph(
			IFont font,
			CurrentGraphicsState currentState,
			double fontSize,
			double pointSize,
			int code,
			string unicode,
			long currentOffset,
			in TransformationMatrix renderingMatrix,
			in TransformationMatrix textMatrix,
			in TransformationMatrix transformationMatrix,
			CharacterBoundingBox characterBoundingBox)
		{
			TextRenderingMode mode = currentState.FontState.TextRenderingMode;
			bool fill = mode.IsFill();
			bool stroke = mode.IsStroke();
			// Invisible text (for example an OCR layer) has nothing to outline.
			if (!fill && !stroke)
			{
				return;
			}

			// The PDF's own font is tried first, by character code; only when it has no outline is
			// the system font looked up, by font name and unicode.
			if (!font.TryGetNormalisedPath(code, out IReadOnlyList<PdfSubpath> glyphPath)
				&& !SystemFontGlyphs.TryGetNormalisedPath(font.Name?.Data, unicode, out glyphPath))
			{
				// A blank character draws nothing; any other glyph without an outline would stay text.
				if (string.IsNullOrWhiteSpace(unicode))
				{
					return;
				}

				throw new InvalidOperationException($"第 {PageNumber} 页的字符“{unicode}”没有可用的字形轮廓，无法转为路径。");
			}

			// Glyph space to text space, text space to user space, user space to page space.
			StringBuilder data = new ();
			foreach (PdfSubpath subpath in glyphPath)
			{
				PdfSubpath pageSubpath = transformationMatrix.Transform(textMatrix.Transform(renderingMatrix.Transform(subpath)));
				AppendSubpath(data, pageSubpath);
			}

			// An outline with no subpaths, or none with commands, writes no element.
			if (data.Length == 0)
			{
				return;
			}

			// Glyphs always fill with the nonzero rule; FillingRule.None here means stroke only.
			WritePath(data.ToString(), currentState, fill ? FillingRule.NonZeroWinding : FillingRule.None, stroke);
		}

		protected override void RenderXObjectImage(XObjectContentRecord xObjectContentRecord)
		{
			// Both image forms go through WriteImage, which throws unless the image gives a PNG or
			// holds a JPEG stream.
			WriteImage(XObjectFactory.ReadImage(xObjectContentRecord, PdfScanner, FilterProvider, ResourceStore));
		}

		protected override void RenderInlineImage(InlineImage inlineImage)
		{
			WriteImage(inlineImage);
		}

		/// <summary>
		/// MoveTo records where a subpath starts, so nothing is needed here.
		/// </summary>
		public override void BeginSubpath()
		{
		}

		/// <summary>
		/// Z is added only when a path is under way, and the method returns null; the current point
		/// goes back to the subpath start, where a following v curve starts.
		/// </summary>
		public override PdfPoint? CloseSubpath()
		{
			if (_pathData.Length > 0)
			{
				_pathData.Append("Z ");
				_currentPoint = _subpathStart;
			}

			return null;
		}

		public override void MoveTo(double x, double y)
		{
			// Points are transformed by the matrix in force when the operator runs, so the path
			// data is already in page space and a later cm does not move it.
			PdfPoint point = ToPage(x, y);
			_pathData.Append('M').Append(Format(point)).Append(' ');
			_currentPoint = point;
			_subpathStart = point;
		}

		public override void LineTo(double x, double y)
		{
			PdfPoint point = ToPage(x, y);
			_pathData.Append('L').Append(Format(point)).Append(' ');
			_currentPoint = point;
		}

		/// <summary>
		/// The "v" operator: the first control point is the current point.
		/// </summary>
		public override void BezierCurveTo(double x2, double y2, double x3, double y3)
		{
			PdfPoint second = ToPage(x2, y2);
			PdfPoint end = ToPage(x3, y3);
			_pathData.Append('C').Append(Format(_currentPoint)).Append(' ').Append(Format(second)).Append(' ').Append(Format(end)).Append(' ');
			_currentPoint = end;
		}

		public override void BezierCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			PdfPoint first = ToPage(x1, y1);
			PdfPoint second = ToPage(x2, y2);
			PdfPoint end = ToPage(x3, y3);
			_pathData.Append('C').Append(Format(first)).Append(' ').Append(Format(second)).Append(' ').Append(Format(end)).Append(' ');
			_currentPoint = end;
		}

		public override void Rectangle(double x, double y, double width, double height)
		{
			// Four lines and a close, the subpath that re stands for; x=10, y=20, width=30,
			// height=40 gives the corners (10,20), (40,20), (40,60) and (10,60) before the
			// transform.
			MoveTo(x, y);
			LineTo(x + width, y);
			LineTo(x + width, y + height);
			LineTo(x, y + height);
			CloseSubpath();
		}

		public override void StrokePath(bool close)
		{
			PaintPath(FillingRule.None, true, close);
		}

		public override void FillPath(FillingRule fillingRule, bool close)
		{
			PaintPath(fillingRule, false, close);
		}

		public override void FillStrokePath(FillingRule fillingRule, bool close)
		{
			PaintPath(fillingRule, true, close);
		}

		/// <summary>
		/// The n operator paints nothing, but it still ends the path, and that applies a pending W
		/// or W* clip.
		/// </summary>
		public override void EndPath()
		{
			PaintPath(FillingRule.None, false, false);
		}

		public override void ClosePath()
		{
			CloseSubpath();
		}

		/// <summary>
		/// W and W* take effect after the next painting operator, as the PDF format defines.
		/// </summary>
		public override void ModifyClippingIntersect(FillingRule clippingRule)
		{
			_pendingClipRule = clippingRule;
		}

		protected override void ClipToRectangle(PdfRectangle rectangle, FillingRule clippingRule)
		{
			// The rectangle is built as a path, marked as a clip and ended with EndPath, so it
			// goes through the same clipPath code as W n.
			Rectangle(rectangle.Left, rectangle.Bottom, rectangle.Width, rectangle.Height);
			_pendingClipRule = clippingRule;
			EndPath();
		}

		public override void BeginMarkedContent(NameToken name, NameToken propertyDictionaryName, DictionaryToken properties)
		{
		}

		public override void EndMarkedContent()
		{
		}

		/// <summary>
		/// Shadings (the "sh" operator) have no SVG form here and are left out of the page.
		/// </summary>
		public override void PaintShading(NameToken shadingName)
		{
		}

		/// <summary>
		/// Shared end of every painting operator: the collected data is taken and cleared, written
		/// as a visible path when filled or stroked, then turned into a new clip when W or W* came
		/// before it.
		/// </summary>
		void PaintPath(FillingRule fillingRule, bool stroke, bool close)
		{
			if (close)
			{
				CloseSubpath();
			}

			string data = _pathData.ToString().Trim();
			_pathData.Clear();
			// An empty path still uses up a pending clip rule, so that rule cannot attach to a
			// later path.
			if (data.Length == 0)
			{
				_pendingClipRule = null;
				return;
			}

			// EndPath passes None without stroke, so only the clip step below uses its data.
			if (fillingRule != FillingRule.None || stroke)
			{
				WritePath(data, GetCurrentState(), fillingRule, stroke);
			}

			// The painted path is written before the new clip is set, so it is drawn under the
			// previous clip only, as W takes effect after painting.
			if (_pendingClipRule is FillingRule clipRule)
			{
				_pendingClipRule = null;
				string clipId = "clip" + (++_nextClipId).ToString(CultureInfo.InvariantCulture);
				_body.Append("<clipPath id=\"").Append(clipId).Append('"');
				// The new clipPath refers to the clip already in force, so nested clips intersect:
				// clip2 set inside clip1 limits drawing to the area both allow.
				AppendClipReference(_body);
				_body.Append("><path d=\"").Append(data).Append("\" clip-rule=\"")
					.Append(clipRule == FillingRule.EvenOdd ? "evenodd" : "nonzero").Append("\"/></clipPath>\n");
				_clipId = clipId;
			}
		}

		/// <summary>
		/// Writes one path element with fill, stroke and clip attributes from the given state;
		/// FillingRule.None writes fill none.
		/// </summary>
		void WritePath(string data, CurrentGraphicsState state, FillingRule fillingRule, bool stroke)
		{
			_body.Append("<path d=\"").Append(data).Append('"');
			if (fillingRule == FillingRule.None)
			{
				_body.Append(" fill=\"none\"");
			}
			else
			{
				_body.Append(" fill=\"").Append(ToRgb(state.CurrentNonStrokingColor)).Append('"')
					.Append(" fill-rule=\"").Append(fillingRule == FillingRule.EvenOdd ? "evenodd" : "nonzero").Append('"');
				AppendOpacity("fill-opacity", state.AlphaConstantNonStroking);
			}

			if (stroke)
			{
				// Line width and dash lengths are in user space but the path is in page space, so
				// they are scaled by the current matrix; a matrix that doubles both axes gives
				// scale 2 and turns a 0.5 width into 1.
				double scale = GetScale(state.CurrentTransformationMatrix);
				// Width stays at least 0.1, since PDF draws a zero width as the thinnest visible
				// line, and the miter limit stays at least 1, the smallest value SVG accepts;
				// unknown cap and join styles fall back to butt and miter.
				_body.Append(" stroke=\"").Append(ToRgb(state.CurrentStrokingColor)).Append('"')
					.Append(" stroke-width=\"").Append(Format(Math.Max(state.LineWidth * scale, 0.1))).Append('"')
					.Append(" stroke-linecap=\"").Append(state.CapStyle switch
					{
						LineCapStyle.Round => "round",
						LineCapStyle.ProjectingSquare => "square",
						_ => "butt",
					}).Append('"')
					.Append(" stroke-linejoin=\"").Append(state.JoinStyle switch
					{
						LineJoinStyle.Round => "round",
						LineJoinStyle.Bevel => "bevel",
						_ => "miter",
					}).Append('"')
					.Append(" stroke-miterlimit=\"").Append(Format(Math.Max(state.MiterLimit, 1.0))).Append('"');
				IReadOnlyList<double> dashes = state.LineDashPattern.Array;
				// Dashes are written only when some length is above zero; a missing, empty or
				// all-zero array leaves the line solid.
				if (dashes != null && dashes.Count > 0 && dashes.Any(static dash => dash > 0))
				{
					_body.Append(" stroke-dasharray=\"").Append(string.Join(" ", dashes.Select(dash => Format(dash * scale)))).Append('"')
						.Append(" stroke-dashoffset=\"").Append(Format(state.LineDashPattern.Phase * scale)).Append('"');
				}

				AppendOpacity("stroke-opacity", state.AlphaConstantStroking);
			}

			AppendClipReference(_body);
			_body.Append("/>\n");
		}

		/// <summary>
		/// The image's unit square is placed by the current matrix; the inner flip puts its first
		/// row at the top, where PDF puts it.
		/// </summary>
		void WriteImage(IPdfImage image)
		{
			string href;
			// PdfPig's PNG conversion is tried first; when it fails, the raw stream is embedded
			// unchanged, but only if it starts like a JPEG.
			if (image.TryGetPng(out byte[] png))
			{
				href = "data:image/png;base64," + System.Convert.ToBase64String(png);
			}
			else if (IsJpeg(image))
			{
				href = "data:image/jpeg;base64," + System.Convert.ToBase64String(image.RawMemory.ToArray());
			}
			else
			{
				throw new InvalidOperationException($"第 {PageNumber} 页包含无法解码的图像。");
			}

			// For example, an image drawn with the matrix (200 0 0 100 50 300) fills a 200 by 100
			// point box whose lower left corner is at (50, 300).
			TransformationMatrix matrix = GetCurrentState().CurrentTransformationMatrix;
			_body.Append("<image x=\"0\" y=\"0\" width=\"1\" height=\"1\" preserveAspectRatio=\"none\" transform=\"matrix(")
				.Append(Format(matrix.A)).Append(' ').Append(Format(matrix.B)).Append(' ')
				.Append(Format(matrix.C)).Append(' ').Append(Format(matrix.D)).Append(' ')
				.Append(Format(matrix.E)).Append(' ').Append(Format(matrix.F)).Append(") matrix(1 0 0 -1 0 1)\"");
			// Images take the non-stroking alpha, the constant PDF applies when painting images.
			AppendOpacity("opacity", GetCurrentState().AlphaConstantNonStroking);
			AppendClipReference(_body);
			_body.Append(" xlink:href=\"").Append(href).Append("\"/>\n");
		}

		/// <summary>
		/// Checks for the two start-of-image bytes that JPEG files begin with; a stream of two
		/// bytes or fewer is not taken as a JPEG.
		/// </summary>
		static bool IsJpeg(IPdfImage image)
		{
			ReadOnlySpan<byte> bytes = image.RawMemory.Span;
			return bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8;
		}

		/// <summary>
		/// Every element written while a clip is in force carries this attribute; with no clip,
		/// nothing is added.
		/// </summary>
		void AppendClipReference(StringBuilder builder)
		{
			if (_clipId != null)
			{
				builder.Append(" clip-path=\"url(#").Append(_clipId).Append(")\"");
			}
		}

		/// <summary>
		/// Fully opaque values are left out, and values below 0 are written as 0.
		/// </summary>
		void AppendOpacity(string attribute, double alpha)
		{
			if (alpha < 1.0)
			{
				_body.Append(' ').Append(attribute).Append("=\"").Append(Format(Math.Max(0.0, alpha))).Append('"');
			}
		}

		PdfPoint ToPage(double x, double y)
		{
			return GetCurrentState().CurrentTransformationMatrix.Transform(new PdfPoint(x, y));
		}

		/// <summary>
		/// Maps PdfPig's path commands to SVG letters; the points are already transformed, so they
		/// are written as they are, and any other command type is skipped.
		/// </summary>
		static void AppendSubpath(StringBuilder data, PdfSubpath subpath)
		{
			foreach (PdfSubpath.IPathCommand command in subpath.Commands)
			{
				switch (command)
				{
					case PdfSubpath.Move move:
						data.Append('M').Append(Format(move.Location)).Append(' ');
						break;
					case PdfSubpath.Line line:
						data.Append('L').Append(Format(line.To)).Append(' ');
						break;
					case PdfSubpath.CubicBezierCurve cubic:
						data.Append('C').Append(Format(cubic.FirstControlPoint)).Append(' ')
							.Append(Format(cubic.SecondControlPoint)).Append(' ').Append(Format(cubic.EndPoint)).Append(' ');
						break;
					case PdfSubpath.QuadraticBezierCurve quadratic:
						data.Append('Q').Append(Format(quadratic.ControlPoint)).Append(' ').Append(Format(quadratic.EndPoint)).Append(' ');
						break;
					case PdfSubpath.Close:
						data.Append("Z ");
						break;
				}
			}
		}

		/// <summary>
		/// Pattern and other colours that have no RGB value are drawn black.
		/// </summary>
		static string ToRgb(IColor? color)
		{
			// Starts from black, so a null colour or a failed conversion gives rgb(0,0,0).
			double red = 0.0, green = 0.0, blue = 0.0;
			if (color != null)
			{
				try
				{
					(red, green, blue) = color.ToRGBValues();
				}
				catch (Exception exception) when (exception is InvalidOperationException || exception is NotSupportedException || exception is NotImplementedException)
				{
				}
			}

			return "rgb(" + ToByte(red) + "," + ToByte(green) + "," + ToByte(blue) + ")";
		}

		/// <summary>
		/// Clamps to 0..1 and then scales; 0.5 gives 127.5, which Math.Round's default
		/// round-to-even takes to 128.
		/// </summary>
		static string ToByte(double component)
		{
			return ((int)Math.Round(Math.Max(0.0, Math.Min(1.0, component)) * 255)).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Line widths and dashes scale with the square root of the matrix's area factor.
		/// </summary>
		static double GetScale(TransformationMatrix matrix)
		{
			// A matrix that scales x by 4 and y by 1 gives 2, the geometric mean of the two axes.
			return Math.Sqrt(Math.Abs((matrix.A * matrix.D) - (matrix.B * matrix.C)));
		}

		static string Format(PdfPoint point)
		{
			return Format(point.X) + " " + Format(point.Y);
		}

		/// <summary>
		/// Up to four decimals, a dot in every culture and no trailing zeros: 1.33333 gives 1.3333
		/// and 2.0 gives 2.
		/// </summary>
		static string Format(double value)
		{
			return value.ToString("0.####", CultureInfo.InvariantCulture);
		}
	}
}
