/*
 * Tools get page-point mouse input from the editor. Drag tools collect points from press to
 * release, show a dashed polyline on the page overlay, and then build an annotation.
 * `AddAnnotation` wraps each annotation in an `AddAnnotationTransaction` pushed to the editor, so
 * it can be undone and redone. The line and pen tools both write Ink annotations through `AddInk`,
 * while highlight, rectangle and ellipse use the rectangle spanned by the first and last points.
 * The note tool adds a Text annotation on click. The text tool opens a text box on the overlay and
 * writes the text into the page content directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;
using PDFConverter.Pdf.Wpf.Extensions;
using PDFConverter.Pdf.Wpf.Transactions;

namespace PDFConverter.Pdf.Wpf.EditTools
{
    /// <summary>The editor's current tool: it gets the mouse input on pages, in page points.</summary>
    public interface IEditTool : IMouseTarget
    {
        /// <summary>The editor the tool works in; the editor sets it when the tool becomes its <see cref="PdfEditor.EditTool"/>.</summary>
        PdfEditor PdfEditor { get; set; }

        /// <summary>Drops what the tool has under way (a drag, a selection, its feedback).</summary>
        void Reset();
    }

    /// <summary>
    /// Gives every tool no-op handlers, so each subclass overrides only the events it uses.
    /// </summary>
    public abstract class EditToolBase : IEditTool
    {
        public PdfEditor PdfEditor { get; set; }

        public virtual void OnMouseDown(int pageIndex, FS_POINTF point)
        {
        }

        public virtual void OnMouseMove(int pageIndex, FS_POINTF point)
        {
        }

        public virtual void OnMouseUp(int pageIndex, FS_POINTF point)
        {
        }

        public virtual void Reset()
        {
        }

        /// <summary>Adds an annotation to a page as an undoable change and shows the page again.</summary>
        protected void AddAnnotation(int pageIndex, Func<PdfPage, int> add)
        {
            // Without an editor nothing happens; the editor itself ignores the push when it has no
            // document.
            PdfEditor?.PushTransaction(new AddAnnotationTransaction(pageIndex, add));
        }

        /// <summary>
        /// Normalises two corners in any order, with top as the larger y; for example, (100, 200)
        /// and (50, 300) give left 50, top 300, right 100, bottom 200.
        /// </summary>
        internal static FS_RECTF RectOf(FS_POINTF a, FS_POINTF b) =>
            new FS_RECTF(Math.Min(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.x, b.x), Math.Min(a.y, b.y));

        /// <summary>
        /// Corners in the order upper-left, upper-right, lower-left, lower-right, spanning the
        /// whole rectangle.
        /// </summary>
        internal static Pdfium.FS_QUADPOINTSF QuadOf(FS_RECTF r) => new Pdfium.FS_QUADPOINTSF
        {
            x1 = r.left, y1 = r.top, x2 = r.right, y2 = r.top, x3 = r.left, y3 = r.bottom, x4 = r.right, y4 = r.bottom,
        };

        /// <summary>
        /// Keeps the low 8 bits; for example, 300 gives 44.
        /// </summary>
        internal static uint Byte(int value) => (uint)(value & 0xFF);
    }

    /// <summary>
    /// A tool that draws with a drag on one page: it shows <see cref="Feedback"/> on the page's overlay while the mouse
    /// moves and hands the points to <see cref="Finish"/> when it is released.
    /// </summary>
    public abstract class DragEditToolBase : EditToolBase
    {
        /// <summary>
        /// The shape is kept with the overlay it was added to, so `Reset` can remove it.
        /// </summary>
        private Shape _feedback;
        private Canvas _overlay;

        /// <summary>
        /// -1 while no drag is under way.
        /// </summary>
        protected int PageIndex { get; private set; } = -1;

        protected List<FS_POINTF> Points { get; } = new List<FS_POINTF>();

        public override void OnMouseDown(int pageIndex, FS_POINTF point)
        {
            // Any unfinished drag is dropped before a new one starts.
            Reset();
            PageIndex = pageIndex;
            Points.Add(point);
            // With no editor or overlay, no feedback shows, but points are still collected.
            _overlay = PdfEditor?.GetPageOverlay(pageIndex);
            _feedback = Feedback();
            _overlay?.Children.Add(_feedback);
        }

        public override void OnMouseMove(int pageIndex, FS_POINTF point)
        {
            // Moves on another page, or without a press, are ignored.
            if (PageIndex != pageIndex || Points.Count == 0)
            {
                return;
            }
            // Non-pen tools keep two points: the second is added on the first move, and later
            // moves replace it, so only the start and the latest point remain.
            if (KeepsAllPoints || Points.Count == 1)
            {
                Points.Add(point);
            }
            else
            {
                Points[Points.Count - 1] = point;
            }
            UpdateFeedback();
        }

        public override void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            // A release on another page, or without a press, just drops the drag.
            if (PageIndex != pageIndex || Points.Count == 0)
            {
                Reset();
                return;
            }
            // Records the release point as the last point.
            OnMouseMove(pageIndex, point);
            // Copied before `Reset` clears `Points` and `PageIndex`.
            var points = Points.ToArray();
            int index = PageIndex;
            Reset();
            // A release must end more than 2 points away from the start in x or y, so a plain
            // click makes no shape; the pen needs only two points, and a click always gives it
            // two.
            if (points.Length > 1 && (Math.Abs(points[0].x - points[points.Length - 1].x) > 2 || Math.Abs(points[0].y - points[points.Length - 1].y) > 2 || KeepsAllPoints))
            {
                Finish(index, points);
            }
        }

        public override void Reset()
        {
            _overlay?.Children.Remove(_feedback);
            _overlay = null;
            _feedback = null;
            Points.Clear();
            PageIndex = -1;
        }

        /// <summary>Every point of the drag counts (a pen stroke), not only the first and the last.</summary>
        protected virtual bool KeepsAllPoints => false;

        /// <summary>
        /// Only a Polyline is updated by `UpdateFeedback`; any other shape stays as it was created.
        /// </summary>
        protected virtual Shape Feedback() => new Polyline { Stroke = Brushes.DodgerBlue, StrokeThickness = 1, StrokeDashArray = new DoubleCollection { 3, 2 } };

        protected abstract void Finish(int pageIndex, FS_POINTF[] points);

        private void UpdateFeedback()
        {
            if (_feedback is not Polyline line || PdfEditor == null)
            {
                return;
            }
            // Every point is converted again on each move.
            var view = Points.Select(p => PdfEditor.PageToView(PageIndex, p)).ToList();
            line.Points.Clear();
            // The pen and the line draw their points; the others outline the rectangle from the
            // first to the latest point, closed by returning to the start.
            if (KeepsAllPoints || this is LineDrawEditTool)
            {
                view.ForEach(line.Points.Add);
            }
            else
            {
                var a = view[0];
                var b = view[view.Count - 1];
                foreach (var p in new[] { a, new Point(b.X, a.Y), b, new Point(a.X, b.Y), a })
                {
                    line.Points.Add(p);
                }
            }
        }
    }

    /// <summary>Highlights the area dragged over (a Highlight annotation).</summary>
    public class HighlightEditTool : DragEditToolBase
    {
        public Color Color { get; set; } = Color.FromArgb(255, 255, 235, 0);

        protected override void Finish(int pageIndex, FS_POINTF[] points)
        {
            // The area is the dragged rectangle, not the bounds of any text.
            var rect = RectOf(points[0], points[points.Length - 1]);
            AddAnnotation(pageIndex, page => page.Annots.Add(AnnotationTypes.Highlight, rect, Color.ConvertToFSCOLOR(), annot =>
            {
                var quad = QuadOf(rect);
                // A single quad covering the rectangle sets the highlighted area.
                Pdfium.FPDFAnnot_AppendAttachmentPoints(annot, ref quad);
            }));
        }
    }

    /// <summary>
    /// Draws a straight line (an Ink annotation of one stroke, PDFium writes no Line annotations), with an open arrow
    /// head where <see cref="EndEndingStyles"/> or <see cref="StartEndingStyles"/> asks for one.
    /// </summary>
    public class LineDrawEditTool : DragEditToolBase
    {
        public Color Color { get; set; } = Colors.Red;

        public float Width { get; set; } = 2;

        public BorderStyles BorderStyles { get; set; }

        public LineEndingStyles StartEndingStyles { get; set; }

        public LineEndingStyles EndEndingStyles { get; set; }

        protected override void Finish(int pageIndex, FS_POINTF[] points)
        {
            var from = points[0];
            var to = points[points.Length - 1];
            // The line itself is the first stroke; each arrow head is a separate stroke.
            var strokes = new List<FS_POINTF[]> { new[] { from, to } };
            // Only NONE is checked, so every other ending style gets the same open arrow head.
            if (EndEndingStyles != LineEndingStyles.NONE)
            {
                strokes.Add(ArrowHead(from, to));
            }
            if (StartEndingStyles != LineEndingStyles.NONE)
            {
                // Swapping the points puts this head at the start of the line.
                strokes.Add(ArrowHead(to, from));
            }
            AddAnnotation(pageIndex, page => InkDrawEditTool.AddInk(page, strokes, Color, Width));
        }

        private FS_POINTF[] ArrowHead(FS_POINTF from, FS_POINTF to)
        {
            double angle = Math.Atan2(to.y - from.y, to.x - from.x);
            // Wings are at least 6 points long, or 4 × the width; a width of 2 gives 8.
            double length = Math.Max(6, Width * 4);
            // Goes back from the tip along the line, turned by `turn`; ±π/6 makes two wings 30° to
            // either side.
            FS_POINTF Wing(double turn) => new FS_POINTF((float)(to.x - length * Math.Cos(angle + turn)), (float)(to.y - length * Math.Sin(angle + turn)));
            return new[] { Wing(Math.PI / 6), to, Wing(-Math.PI / 6) };
        }
    }

    /// <summary>Draws with the pen (an Ink annotation of the dragged path).</summary>
    public class InkDrawEditTool : DragEditToolBase
    {
        public Color Color { get; set; } = Colors.Red;

        public float Width { get; set; } = 2;

        public BorderStyles BorderStyles { get; set; }

        protected override bool KeepsAllPoints => true;

        protected override void Finish(int pageIndex, FS_POINTF[] points) =>
            AddAnnotation(pageIndex, page => AddInk(page, new[] { points }, Color, Width));

        internal static int AddInk(PdfPage page, IEnumerable<FS_POINTF[]> strokes, Color color, float width)
        {
            var all = strokes.SelectMany(s => s).ToList();
            // Pads the bounds of all points by the width plus 1 so the thick stroke fits; a width
            // of 2 gives a padding of 3.
            float pad = width + 1;
            var rect = new FS_RECTF(all.Min(p => p.x) - pad, all.Max(p => p.y) + pad, all.Max(p => p.x) + pad, all.Min(p => p.y) - pad);
            return page.Annots.Add(AnnotationTypes.Ink, rect, color.ConvertToFSCOLOR(), annot =>
            {
                // The border width sets the stroke width; both corner radii are 0.
                Pdfium.FPDFAnnot_SetBorder(annot, 0, 0, width);
                foreach (var stroke in strokes)
                {
                    Pdfium.FPDFAnnot_AddInkStroke(annot, stroke, (UIntPtr)(uint)stroke.Length);
                }
            });
        }
    }

    /// <summary>Draws a rectangle or an ellipse (a Square or Circle annotation) over the area dragged.</summary>
    public abstract class ShapeDrawEditToolBase : DragEditToolBase
    {
        /// <summary>
        /// Also used as the annotation's main colour.
        /// </summary>
        public Color StrokeColor { get; set; } = Colors.Red;

        /// <summary>The inside; a transparent colour leaves the shape unfilled.</summary>
        public Color FillColor { get; set; } = Colors.Transparent;

        public float Width { get; set; } = 2;

        public BorderStyles BorderStyles { get; set; }

        protected abstract AnnotationTypes Subtype { get; }

        protected override void Finish(int pageIndex, FS_POINTF[] points)
        {
            var rect = RectOf(points[0], points[points.Length - 1]);
            AddAnnotation(pageIndex, page => page.Annots.Add(Subtype, rect, StrokeColor.ConvertToFSCOLOR(), annot =>
            {
                Pdfium.FPDFAnnot_SetBorder(annot, 0, 0, Width);
                // A fully transparent fill sets no interior colour (colour type 1), so the shape
                // stays unfilled.
                if (FillColor.A != 0)
                {
                    Pdfium.FPDFAnnot_SetColor(annot, 1, FillColor.R, FillColor.G, FillColor.B, FillColor.A);
                }
            }));
        }
    }

    public class SquareDrawEditTool : ShapeDrawEditToolBase
    {
        protected override AnnotationTypes Subtype => AnnotationTypes.Square;
    }

    public class CircleDrawEditTool : ShapeDrawEditToolBase
    {
        protected override AnnotationTypes Subtype => AnnotationTypes.Circle;
    }

    /// <summary>Puts a note (a Text annotation) where the page is clicked.</summary>
    public class AddTextAnnotationEditTool : EditToolBase
    {
        public Color Color { get; set; } = Color.FromRgb(255, 210, 0);

        public string Contents { get; set; } = string.Empty;

        public override void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            // A fixed 20 × 20-point icon area whose top-left corner is the click point.
            var rect = new FS_RECTF(point.x, point.y, point.x + 20, point.y - 20);
            // Copied now so a redo adds the text as it was at the click.
            string contents = Contents;
            AddAnnotation(pageIndex, page => page.Annots.Add(AnnotationTypes.Text, rect, Color.ConvertToFSCOLOR(), annot =>
                Pdfium.FPDFAnnot_SetStringValue(annot, "Contents", contents)));
        }
    }

    /// <summary>
    /// Writes text on the page where it is clicked: a text box opens there, and Enter or leaving it writes its text into
    /// the page's content in <see cref="FontSize"/> and <see cref="FillColor"/>.
    /// </summary>
    public class TextEditTool : EditToolBase
    {
        private TextBox _box;
        private Canvas _overlay;

        public float FontSize { get; set; } = 14;

        public Color FillColor { get; set; } = Colors.Black;

        public override void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            // Only one box at a time; clicks while a box is open are ignored.
            if (_box != null || PdfEditor == null)
            {
                return;
            }
            _overlay = PdfEditor.GetPageOverlay(pageIndex);
            var at = PdfEditor.PageToView(pageIndex, point);
            // The view height of `FontSize` points, taken as the difference of two converted y
            // values, sizes the box's font; for example, about 1.33 units a point gives a font of
            // about 18.7 for 14 points.
            double scale = PdfEditor.PageToView(pageIndex, new FS_POINTF(point.x, point.y - FontSize)).Y - at.Y;
            var box = new TextBox { MinWidth = 80, FontSize = Math.Max(6, Math.Abs(scale)), Foreground = new SolidColorBrush(FillColor) };
            Canvas.SetLeft(box, at.X);
            // The box's top is one font height above the click point.
            Canvas.SetTop(box, at.Y - Math.Abs(scale));
            box.KeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    Commit(pageIndex, point);
                }
                else if (e.Key == System.Windows.Input.Key.Escape)
                {
                    Reset();
                }
            };
            // Leaving the box commits as well; `Commit` reads the box first, so a second call
            // after `Reset` finds none and writes nothing.
            box.LostKeyboardFocus += (s, e) => Commit(pageIndex, point);
            _box = box;
            _overlay.Children.Add(box);
            box.Focus();
        }

        /// <summary>Pages went away: a text box open on one of them is dropped.</summary>
        public void OnPagesDeleted(Events.PagesDeletedEventArgs e) => Reset();

        public override void Reset()
        {
            // The field is cleared before the box is removed, because removing a focused box fires
            // `LostKeyboardFocus`, and the commit it starts must find no box, for example after
            // Escape.
            var box = _box;
            _box = null;
            _overlay?.Children.Remove(box);
            _overlay = null;
        }

        private void Commit(int pageIndex, FS_POINTF point)
        {
            // Read before `Reset` removes the box.
            var text = _box?.Text;
            Reset();
            if (!string.IsNullOrEmpty(text) && PdfEditor?.Document != null)
            {
                // Writes straight into the page's content below the click point, outside the
                // editor's undo history.
                PdfEditor.Document.Pages[pageIndex].AddText(text, point.x, point.y - FontSize, FontSize, FillColor.ConvertToFSCOLOR());
                // Renders the page again to show the new text.
                PdfEditor.InvalidatePage(pageIndex);
            }
        }
    }
}
