/*
 * Writes a list of SVG pages into one PDF. Each SVG is read into a WPF drawing tree, which is
 * walked recursively and replayed as PDFsharp vector paths. Anything that cannot be mapped falls
 * back to a rasterized PNG placed at the same bounds. Opacity is passed down the tree as a clamped
 * product, and group transforms and clips are applied inside a saved graphics state. A text glyph
 * drawing stops the whole run, because pages are expected to hold outlined text only. Cancellation
 * is checked per page and per node, and progress is reported after each page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SharpVectors.Converters;

namespace PDFConverter.Services.OtherView.Conversion.TextOutline
{
	internal sealed class WpfDrawingPdfWriter
	{
		const double DefaultRasterizationScale = 4.0;
		/// <summary>
		/// Together with the pixel-count cap (8192 × 8192 = 67,108,864), this bounds the size of
		/// one fallback bitmap.
		/// </summary>
		const int MaximumRasterizedDimension = 8192;
		const long MaximumRasterizedPixelCount = 67_108_864;
		const double DefaultDpi = 96.0;
		/// <summary>
		/// WPF units are 1/96 inch and PDF points are 1/72 inch, so 72/96 = 0.75; an 800-unit-wide
		/// drawing spans 600 points.
		/// </summary>
		const double WpfUnitToPdfPointScale = 0.75;
		/// <summary>
		/// Bounds at or below this size are skipped when rasterizing, and it is also the floor for
		/// the raster scale, which keeps that scale positive.
		/// </summary>
		const double MinimumDimension = 0.001;
		const double OpaqueOpacity = 1.0;
		const double TransparentOpacity = 0.0;
		const string PdfCreatorName = "PDFConverter PDF SVG Outline";

		public void Write(
			IReadOnlyList<SvgOutlinePage> pages,
			string outputPath,
			IProgress<int> progress,
			int startProgress,
			int endProgress,
			CancellationToken cancellationToken)
		{
			if (pages is null)
			{
				throw new ArgumentNullException(nameof(pages));
			}

			using FileSvgReader svgReader = new (new SharpVectors.Renderers.Wpf.WpfDrawingSettings(), true);
			using PdfDocument pdfDocument = new ();
			pdfDocument.Info.Creator = PdfCreatorName;

			for (int index = 0; index < pages.Count; index++)
			{
				cancellationToken.ThrowIfCancellationRequested();

				SvgOutlinePage page = pages[index];
				// A null result means the file could not be parsed, and this aborts the whole
				// document rather than skipping the page.
				DrawingGroup? drawing = svgReader.Read(page.SvgPath);
				if (drawing is null)
				{
					throw new InvalidOperationException($"无法解析第 {page.PageNumber} 页的 SVG 路径。");
				}

				WritePage(pdfDocument, drawing, page, cancellationToken);
				// With startProgress 20, endProgress 80 and 3 pages, the values reported are 40,
				// 60 and 80.
				progress.Report(CalculateStageProgress(index + 1, pages.Count, startProgress, endProgress));
			}

			// This check after the last page prevents a cancelled run from writing the output
			// file.
			cancellationToken.ThrowIfCancellationRequested();
			pdfDocument.Save(outputPath);
		}

		static void WritePage(
			PdfDocument document,
			Drawing drawing,
			SvgOutlinePage pageInfo,
			CancellationToken cancellationToken)
		{
			PdfPage pdfPage = document.AddPage();
			// The page size comes from pageInfo in points, while the drawing is in WPF units
			// scaled down by the transform below.
			pdfPage.Width = XUnit.FromPoint(pageInfo.Width);
			pdfPage.Height = XUnit.FromPoint(pageInfo.Height);

			using XGraphics graphics = XGraphics.FromPdfPage(pdfPage);
			graphics.ScaleTransform(WpfUnitToPdfPointScale);
			DrawDrawing(graphics, drawing, OpaqueOpacity, cancellationToken);
		}

		static void DrawDrawing(
			XGraphics graphics,
			Drawing drawing,
			double inheritedOpacity,
			CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			switch (drawing)
			{
				case DrawingGroup drawingGroup:
					DrawDrawingGroup(graphics, drawingGroup, inheritedOpacity, cancellationToken);
					break;
				case GeometryDrawing geometryDrawing:
					DrawGeometry(graphics, geometryDrawing, inheritedOpacity, cancellationToken);
					break;
				case ImageDrawing imageDrawing:
					DrawImage(graphics, imageDrawing, inheritedOpacity, cancellationToken);
					break;
				case GlyphRunDrawing:
					// Glyph runs would keep live text in the PDF, so they throw instead of being
					// drawn or rasterized.
					throw new InvalidOperationException("SVG 中仍存在文字 Drawing，无法保证文字已经转为路径。");
				default:
					// Every other Drawing type that is not mapped above is kept by rendering it to
					// an image.
					DrawRasterizedDrawing(graphics, drawing, inheritedOpacity, cancellationToken);
					break;
			}
		}

		static void DrawDrawingGroup(
			XGraphics graphics,
			DrawingGroup drawingGroup,
			double inheritedOpacity,
			CancellationToken cancellationToken)
		{
			// PDFsharp has no equivalent of an opacity mask here, so the whole group, children
			// included, is rasterized with the mask applied.
			if (!(drawingGroup.OpacityMask is null))
			{
				DrawRasterizedDrawing(graphics, drawingGroup, inheritedOpacity, cancellationToken);
				return;
			}

			// Save and Restore keep this group's transform and clip from reaching its siblings,
			// even if a child throws.
			XGraphicsState state = graphics.Save();
			try
			{
				ApplyTransform(graphics, drawingGroup.Transform);
				if (!(drawingGroup.ClipGeometry is null))
				{
					graphics.IntersectClip(CreatePath(drawingGroup.ClipGeometry));
				}

				// Opacity multiplies down the tree: an inherited 0.5 and a group opacity of 0.8
				// give 0.4 to every child.
				double effectiveOpacity = ClampOpacity(inheritedOpacity * drawingGroup.Opacity);
				foreach (Drawing childDrawing in drawingGroup.Children)
				{
					DrawDrawing(graphics, childDrawing, effectiveOpacity, cancellationToken);
				}
			}
			finally
			{
				graphics.Restore(state);
			}
		}

		static void DrawGeometry(
			XGraphics graphics,
			GeometryDrawing drawing,
			double inheritedOpacity,
			CancellationToken cancellationToken)
		{
			if (drawing.Geometry is null || drawing.Geometry.IsEmpty())
			{
				return;
			}

			Rect bounds = drawing.Geometry.Bounds;
			// Fill and stroke must both convert. If either one cannot, the whole drawing is
			// rasterized so the two stay together.
			if (!TryCreateBrush(drawing.Brush, bounds, inheritedOpacity, out XBrush? brush)
				|| !TryCreatePen(drawing.Pen, inheritedOpacity, out XPen? pen))
			{
				DrawRasterizedDrawing(graphics, drawing, inheritedOpacity, cancellationToken);
				return;
			}

			// A null brush and a null pen both convert to null results, which leaves nothing to
			// paint.
			if (brush is null && pen is null)
			{
				return;
			}

			XGraphicsPath path = CreatePath(drawing.Geometry);
			if (!(brush is null) && !(pen is null))
			{
				graphics.DrawPath(pen, brush, path);
			}
			else if (!(brush is null))
			{
				graphics.DrawPath(brush, path);
			}
			else
			{
				// pen cannot be null here, because the case where both are null has already
				// returned.
				graphics.DrawPath(pen!, path);
			}
		}

		static void DrawImage(
			XGraphics graphics,
			ImageDrawing drawing,
			double inheritedOpacity,
			CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			BitmapSource? bitmapSource = drawing.ImageSource as BitmapSource;
			// The direct bitmap path below applies no opacity, so translucent or non-bitmap images
			// are rasterized with their opacity instead.
			if (bitmapSource is null || inheritedOpacity < OpaqueOpacity)
			{
				DrawRasterizedDrawing(graphics, drawing, inheritedOpacity, cancellationToken);
				return;
			}

			Rect rectangle = drawing.Rect;
			if (HasAlphaChannel(bitmapSource))
			{
				DrawAlphaBitmap(graphics, bitmapSource, rectangle);
				return;
			}

			using XImage image = CreateXImage(bitmapSource);
			graphics.DrawImage(image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		static bool HasAlphaChannel(BitmapSource bitmapSource)
		{
			// This matches on the format's name text (for example Bgra32 or Pbgra32). Indexed
			// formats count as having alpha when any palette entry is less than fully opaque.
			string format = bitmapSource.Format.ToString();
			if (format.IndexOf("Bgra", StringComparison.OrdinalIgnoreCase) >= 0
				|| format.IndexOf("Pbgra", StringComparison.OrdinalIgnoreCase) >= 0
				|| format.IndexOf("Rgba", StringComparison.OrdinalIgnoreCase) >= 0
				|| format.IndexOf("Prgba", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}

			return !(bitmapSource.Palette is null)
				&& bitmapSource.Palette.Colors.Any(static color => color.A < byte.MaxValue);
		}

		static void DrawAlphaBitmap(XGraphics graphics, BitmapSource bitmapSource, Rect rectangle)
		{
			DrawingVisual visual = new ();
			Rect fullRectangle = new (0.0, 0.0, bitmapSource.PixelWidth, bitmapSource.PixelHeight);
			using (DrawingContext context = visual.RenderOpen())
			{
				// The bitmap is drawn over white at its pixel size, so transparent areas become
				// white once alpha is dropped.
				context.DrawRectangle(Brushes.White, null, fullRectangle);
				context.DrawImage(bitmapSource, fullRectangle);
			}

			RenderTargetBitmap background = new (
				bitmapSource.PixelWidth,
				bitmapSource.PixelHeight,
				DefaultDpi,
				DefaultDpi,
				PixelFormats.Pbgra32);
			background.Render(visual);

			// Converting to Bgr24 removes the alpha channel, so the image placed in the PDF is
			// fully opaque.
			FormatConvertedBitmap opaque = new (background, PixelFormats.Bgr24, null, 0.0);
			opaque.Freeze();

			using XImage image = CreateXImage(opaque);
			graphics.DrawImage(image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		static XGraphicsPath CreatePath(Geometry geometry)
		{
			// CreateFromGeometry turns any geometry (rectangle, ellipse, combined) into figures
			// and segments that AddGeometry can walk; EvenOdd maps to Alternate and Nonzero to
			// Winding.
			PathGeometry pathGeometry = PathGeometry.CreateFromGeometry(geometry);
			XGraphicsPath path = new ()
			{
				FillMode = pathGeometry.FillRule == FillRule.EvenOdd
					? XFillMode.Alternate
					: XFillMode.Winding,
			};

			AddGeometry(path, pathGeometry);
			return path;
		}

		/// <summary>
		/// The served PDFsharp build has no WPF path inside XGraphicsPath: lines and cubic curves
		/// are copied as they are, any other segment (arcs, quadratic curves) as its flattened lines.
		/// </summary>
		static void AddGeometry(XGraphicsPath path, PathGeometry pathGeometry)
		{
			foreach (PathFigure figure in pathGeometry.Figures)
			{
				path.StartFigure();
				// WPF segments store only their end points, so current tracks the pen position
				// each new line or curve starts from.
				Point current = figure.StartPoint;
				foreach (PathSegment segment in figure.Segments)
				{
					switch (segment)
					{
						case LineSegment line:
							path.AddLine(current.X, current.Y, line.Point.X, line.Point.Y);
							current = line.Point;
							break;
						case PolyLineSegment polyLine:
							foreach (Point point in polyLine.Points)
							{
								path.AddLine(current.X, current.Y, point.X, point.Y);
								current = point;
							}

							break;
						case BezierSegment bezier:
							path.AddBezier(current.X, current.Y, bezier.Point1.X, bezier.Point1.Y, bezier.Point2.X, bezier.Point2.Y, bezier.Point3.X, bezier.Point3.Y);
							current = bezier.Point3;
							break;
						case PolyBezierSegment polyBezier:
							// Points are taken in triples of control, control, end; 7 points give
							// 2 curves, and the 1 or 2 trailing points are ignored.
							for (int index = 0; index + 2 < polyBezier.Points.Count; index += 3)
							{
								Point first = polyBezier.Points[index];
								Point second = polyBezier.Points[index + 1];
								Point end = polyBezier.Points[index + 2];
								path.AddBezier(current.X, current.Y, first.X, first.Y, second.X, second.Y, end.X, end.Y);
								current = end;
							}

							break;
						default:
							// The segment is cloned into a one-segment open figure starting at
							// current and then flattened, so its end points can be appended as
							// plain lines.
							PathGeometry flattened = new PathGeometry(new[] { new PathFigure(current, new[] { segment.Clone() }, false) })
								.GetFlattenedPathGeometry();
							foreach (PathFigure flatFigure in flattened.Figures)
							{
								foreach (PathSegment flatSegment in flatFigure.Segments)
								{
									IEnumerable<Point> points = flatSegment is PolyLineSegment flatPolyLine
										? flatPolyLine.Points
										: flatSegment is LineSegment flatLine ? new[] { flatLine.Point } : Array.Empty<Point>();
									foreach (Point point in points)
									{
										path.AddLine(current.X, current.Y, point.X, point.Y);
										current = point;
									}
								}
							}

							break;
					}
				}

				if (figure.IsClosed)
				{
					path.CloseFigure();
				}
			}
		}

		/// <summary>
		/// The served PDFsharp build reads images from streams, so the bitmap goes in as PNG.
		/// </summary>
		static XImage CreateXImage(BitmapSource bitmapSource)
		{
			PngBitmapEncoder encoder = new ();
			encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
			MemoryStream stream = new ();
			encoder.Save(stream);
			// The stream is rewound so XImage reads the PNG from its first byte.
			stream.Position = 0;
			return XImage.FromStream(stream);
		}

		static bool TryCreateBrush(
			Brush? brush,
			Rect bounds,
			double inheritedOpacity,
			out XBrush? result)
		{
			result = null;
			// A missing brush is a success with a null result, meaning no fill; false is returned
			// only for brushes that cannot be mapped.
			if (brush is null)
			{
				return true;
			}

			if (brush is SolidColorBrush solidColorBrush)
			{
				result = new XSolidBrush(CreateColor(solidColorBrush.Color, inheritedOpacity * solidColorBrush.Opacity));
				return true;
			}

			// Only padded, untransformed linear gradients with at least one stop are mapped; all
			// other gradients and brush types return false and cause rasterization.
			if (brush is LinearGradientBrush linearGradientBrush
				&& linearGradientBrush.GradientStops.Count > 0
				&& linearGradientBrush.SpreadMethod == GradientSpreadMethod.Pad
				&& IsIdentityTransform(linearGradientBrush.Transform)
				&& IsIdentityTransform(linearGradientBrush.RelativeTransform))
			{
				// Only the lowest- and highest-offset stops are used, so stops at 0, 0.5 and 1
				// become a two-colour gradient from the 0 colour to the 1 colour.
				GradientStop startStop = linearGradientBrush.GradientStops.OrderBy(static stop => stop.Offset).First();
				GradientStop endStop = linearGradientBrush.GradientStops.OrderBy(static stop => stop.Offset).Last();
				Point startPoint = ResolveGradientPoint(
					linearGradientBrush.StartPoint,
					bounds,
					linearGradientBrush.MappingMode);
				Point endPoint = ResolveGradientPoint(
					linearGradientBrush.EndPoint,
					bounds,
					linearGradientBrush.MappingMode);
				double gradientOpacity = inheritedOpacity * linearGradientBrush.Opacity;
				result = new XLinearGradientBrush(
					new XPoint(startPoint.X, startPoint.Y),
					new XPoint(endPoint.X, endPoint.Y),
					CreateColor(startStop.Color, gradientOpacity),
					CreateColor(endStop.Color, gradientOpacity));
				return true;
			}

			return false;
		}

		static bool TryCreatePen(Pen? pen, double inheritedOpacity, out XPen? result)
		{
			result = null;
			if (pen is null)
			{
				return true;
			}

			// A pen painted with anything other than a solid colour returns false, and the drawing
			// is rasterized.
			if (!(pen.Brush is SolidColorBrush brush))
			{
				return false;
			}

			result = new XPen(CreateColor(brush.Color, inheritedOpacity * brush.Opacity), pen.Thickness)
			{
				LineCap = ConvertLineCap(pen.StartLineCap),
				LineJoin = ConvertLineJoin(pen.LineJoin),
				MiterLimit = pen.MiterLimit,
			};

			if (!(pen.DashStyle is null) && pen.DashStyle.Dashes.Count > 0)
			{
				result.DashStyle = XDashStyle.Custom;
				result.DashPattern = pen.DashStyle.Dashes.ToArray();
				result.DashOffset = pen.DashStyle.Offset;
			}

			return true;
		}

		static Point ResolveGradientPoint(Point point, Rect bounds, BrushMappingMode mappingMode)
		{
			if (mappingMode != BrushMappingMode.RelativeToBoundingBox)
			{
				return point;
			}

			// Relative points scale into the bounds: bounds (10, 20, 100 × 50) and point (0.5, 1)
			// give (60, 70).
			return new Point(
				bounds.X + point.X * bounds.Width,
				bounds.Y + point.Y * bounds.Height);
		}

		static XColor CreateColor(Color color, double opacity)
		{
			// Colour alpha and opacity multiply: A = 128 at opacity 0.5 gives round(255 × 0.5 ×
			// 128 / 255) = 64.
			byte alpha = (byte)Math.Round(byte.MaxValue * ClampOpacity(opacity) * color.A / byte.MaxValue);
			return XColor.FromArgb(alpha, color.R, color.G, color.B);
		}

		static XLineCap ConvertLineCap(PenLineCap lineCap)
		{
			return lineCap switch
			{
				PenLineCap.Round => XLineCap.Round,
				PenLineCap.Square or PenLineCap.Triangle => XLineCap.Square,
				_ => XLineCap.Flat,
			};
		}

		static XLineJoin ConvertLineJoin(PenLineJoin lineJoin)
		{
			return lineJoin switch
			{
				PenLineJoin.Bevel => XLineJoin.Bevel,
				PenLineJoin.Round => XLineJoin.Round,
				_ => XLineJoin.Miter,
			};
		}

		static void ApplyTransform(XGraphics graphics, Transform? transform)
		{
			if (IsIdentityTransform(transform))
			{
				return;
			}

			// transform is not null here, because IsIdentityTransform treats null as identity and
			// the method has already returned in that case.
			Matrix matrix = transform.Value;
			graphics.MultiplyTransform(new XMatrix(
				matrix.M11,
				matrix.M12,
				matrix.M21,
				matrix.M22,
				matrix.OffsetX,
				matrix.OffsetY));
		}

		static bool IsIdentityTransform(Transform? transform)
		{
			return transform?.Value.IsIdentity ?? true;
		}

		static void DrawRasterizedDrawing(
			XGraphics graphics,
			Drawing drawing,
			double inheritedOpacity,
			CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			Rect bounds = drawing.Bounds;
			// Empty or near-zero bounds produce no image at all.
			if (bounds.IsEmpty || bounds.Width <= MinimumDimension || bounds.Height <= MinimumDimension)
			{
				return;
			}

			double scale = CalculateRasterizationScale(bounds);
			// Ceiling and Max(1, …) ensure a fraction of a pixel still gets one pixel; 100 × 50
			// bounds at scale 4 give 400 × 200.
			int pixelWidth = Math.Max(1, (int)Math.Ceiling(bounds.Width * scale));
			int pixelHeight = Math.Max(1, (int)Math.Ceiling(bounds.Height * scale));

			// The wrapper group carries the inherited opacity into the bitmap, since the image is
			// later drawn without any opacity.
			DrawingGroup rasterizedDrawing = new ();
			rasterizedDrawing.Opacity = ClampOpacity(inheritedOpacity);
			rasterizedDrawing.Children.Add(drawing);

			DrawingVisual visual = new ();
			using (DrawingContext context = visual.RenderOpen())
			{
				// The translate pushed second applies to the content first, so the top-left corner
				// of bounds lands at pixel (0, 0) before scaling.
				context.PushTransform(new ScaleTransform(scale, scale));
				context.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));
				context.DrawDrawing(rasterizedDrawing);
				context.Pop();
				context.Pop();
			}

			// A DPI of 96 × scale keeps the bitmap's size in WPF units equal to the bounds.
			RenderTargetBitmap bitmap = new (
				pixelWidth,
				pixelHeight,
				DefaultDpi * scale,
				DefaultDpi * scale,
				PixelFormats.Pbgra32);
			bitmap.Render(visual);
			bitmap.Freeze();

			using XImage image = CreateXImage(bitmap);
			// The image goes back at the original bounds in the current WPF-unit space, so the
			// page's 0.75 scale and group transforms still apply.
			graphics.DrawImage(image, bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}

		static double CalculateRasterizationScale(Rect bounds)
		{
			// Bounds of 4000 × 3000 give a dimension scale of 2.048 and a pixel-count scale of
			// about 2.365, so 2.048 is used, producing 8192 × 6144 pixels; small drawings stay at
			// the default 4.
			double maximumDimensionScale = Math.Min(
				MaximumRasterizedDimension / bounds.Width,
				MaximumRasterizedDimension / bounds.Height);
			double maximumPixelCountScale = Math.Sqrt(
				MaximumRasterizedPixelCount / (bounds.Width * bounds.Height));
			return Math.Max(
				MinimumDimension,
				Math.Min(
					DefaultRasterizationScale,
					Math.Min(maximumDimensionScale, maximumPixelCountScale)));
		}

		static double ClampOpacity(double opacity)
		{
			return Math.Max(TransparentOpacity, Math.Min(OpaqueOpacity, opacity));
		}

		static int CalculateStageProgress(
			int completedCount,
			int totalCount,
			int startProgress,
			int endProgress)
		{
			if (totalCount <= 0)
			{
				return endProgress;
			}

			// Integer division truncates toward zero. If totalCount is 0 or less, the method
			// returns endProgress directly, which avoids dividing by zero.
			return startProgress + (completedCount * (endProgress - startProgress) / totalCount);
		}
	}
}
