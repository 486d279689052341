/*
 * Turns a press, drag and release on a page into a range of character indices in that page's text,
 * and draws translucent rectangles over the range on the page overlay. OnMouseDown clears any
 * earlier selection and fixes the anchor character. Each OnMouseMove spans from the anchor to the
 * character under the pointer and redraws. OnMouseUp applies the release point, drops the anchor
 * and raises SelectionChanged. The getters read the range back as a page, a string or page
 * rectangles, and ShowSelection maps those rectangles to view coordinates for drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;

namespace PDFConverter.Pdf.Wpf.EditTools
{
    /// <summary>
    /// Selects the page text dragged over, from the character under the press to the one under the release, and shows
    /// it highlighted. The selection feeds copying and the highlight/underline/strikeout commands.
    /// </summary>
    public class TextAreaEditToolV4 : EditToolBase
    {
        /// <summary>
        /// Slack passed to GetCharIndexAtPos on both axes, so a point just off a glyph still finds
        /// it.
        /// </summary>
        private const float Tolerance = 4;
        /// <summary>
        /// The rectangles now on _overlay, kept so the next redraw or clear can take exactly these
        /// off again.
        /// </summary>
        private readonly List<Rectangle> _marks = new List<Rectangle>();
        /// <summary>
        /// Character index where the drag began; -1 when no drag is under way or the press missed
        /// all text, which makes OnMouseMove do nothing.
        /// </summary>
        private int _anchor = -1;
        /// <summary>
        /// The canvas the marks were added to, remembered so they are removed from that same
        /// canvas.
        /// </summary>
        private Canvas _overlay;

        /// <summary>The page of the selection, -1 when nothing is selected.</summary>
        public int SelectedPageIndex { get; private set; } = -1;

        public int SelectionStart { get; private set; }

        public int SelectionLength { get; private set; }

        public event EventHandler SelectionChanged;

        public override void OnMouseDown(int pageIndex, FS_POINTF point)
        {
            ClearSelection();
            var text = PdfEditor?.Document?.Pages[pageIndex].Text;
            // A press outside any character gives -1, so no drag starts and the next line leaves
            // no page selected.
            _anchor = text == null ? -1 : text.GetCharIndexAtPos(point.x, point.y, Tolerance, Tolerance);
            SelectedPageIndex = _anchor < 0 ? -1 : pageIndex;
        }

        public override void OnMouseMove(int pageIndex, FS_POINTF point)
        {
            // Moves over any page other than the one pressed are ignored, so a selection never
            // spans pages.
            if (_anchor < 0 || pageIndex != SelectedPageIndex)
            {
                return;
            }
            int index = PdfEditor.Document.Pages[pageIndex].Text.GetCharIndexAtPos(point.x, point.y, Tolerance, Tolerance);
            // Over a gap between characters the previous range stays rather than shrinking to
            // nothing.
            if (index < 0)
            {
                return;
            }
            SelectionStart = Math.Min(_anchor, index);
            // Both ends are inclusive: anchor 7 and pointer at 3 give start 3 and length 5.
            SelectionLength = Math.Abs(index - _anchor) + 1;
            ShowSelection();
        }

        public override void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            // The release point counts as a last move, so a click on one character selects that
            // character (length 1).
            OnMouseMove(pageIndex, point);
            _anchor = -1;
            // Length stays 0 when neither a move nor the release found a character; the page is
            // then cleared, so the getters return nothing, though the event is still raised.
            if (SelectionLength == 0)
            {
                SelectedPageIndex = -1;
            }
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public PdfPage GetSelectedTextPage() => SelectedPageIndex < 0 || PdfEditor?.Document == null ? null : PdfEditor.Document.Pages[SelectedPageIndex];

        public string GetSelectedText() => GetSelectedTextPage()?.Text.GetText(SelectionStart, SelectionLength) ?? string.Empty;

        /// <summary>The rectangles (page points) that cover the selected text, one a line run.</summary>
        public List<FS_RECTF> GetSelectedTextFSRects()
        {
            var page = GetSelectedTextPage();
            return page == null ? new List<FS_RECTF>() : page.Text.GetTextInfo(SelectionStart, SelectionLength).Rects.ToList();
        }

        /// <summary>The rectangles to mark up for the selection: those of <see cref="GetSelectedTextFSRects"/>.</summary>
        public FS_RECTF[] GetSelectedTextHighlightFSRects() => GetSelectedTextFSRects().ToArray();

        /// <summary>Turns the page that holds the selection (else the current page) by <paramref name="degrees"/> clockwise.</summary>
        public void Rotation(int degrees)
        {
            var document = PdfEditor?.Document;
            if (document == null || document.Pages.Count == 0)
            {
                return;
            }
            int index = SelectedPageIndex >= 0 ? SelectedPageIndex : PdfEditor.CurrentIndex;
            // Rotation is counted in quarter turns, and degrees are truncated to whole quarters.
            // Rotation 3 with -90 gives 2; rotation 0 with -90 gives -1, which the next line
            // brings to 3.
            int turns = ((int)document.Pages[index].Rotation + degrees / 90) % 4;
            PdfEditor.RotatePage(index, (PageRotate)((turns + 4) % 4));
        }

        public override void Reset()
        {
            ClearSelection();
            _anchor = -1;
        }

        /// <summary>
        /// Removes the marks and resets the range; each press also starts here.
        /// </summary>
        protected void ClearSelection()
        {
            foreach (var mark in _marks)
            {
                _overlay?.Children.Remove(mark);
            }
            _marks.Clear();
            _overlay = null;
            SelectedPageIndex = -1;
            SelectionStart = 0;
            SelectionLength = 0;
        }

        /// <summary>
        /// Redraws from scratch: old marks come off the canvas they were added to before the
        /// overlay is looked up again for the selected page.
        /// </summary>
        private void ShowSelection()
        {
            foreach (var mark in _marks)
            {
                _overlay?.Children.Remove(mark);
            }
            _marks.Clear();
            _overlay = PdfEditor.GetPageOverlay(SelectedPageIndex);
            foreach (var rect in GetSelectedTextFSRects())
            {
                // The two corners are mapped separately and combined with Min and Abs, because the
                // mapped corners need not keep their order when page space and view space run in
                // different directions.
                var a = PdfEditor.PageToView(SelectedPageIndex, new FS_POINTF(rect.left, rect.top));
                var b = PdfEditor.PageToView(SelectedPageIndex, new FS_POINTF(rect.right, rect.bottom));
                // Hit testing is off so the marks never take mouse input away from the page
                // beneath them.
                var mark = new Rectangle
                {
                    Width = Math.Abs(b.X - a.X),
                    Height = Math.Abs(b.Y - a.Y),
                    Fill = new SolidColorBrush(Color.FromArgb(80, 0, 120, 215)),
                    IsHitTestVisible = false,
                };
                Canvas.SetLeft(mark, Math.Min(a.X, b.X));
                Canvas.SetTop(mark, Math.Min(a.Y, b.Y));
                _overlay.Children.Add(mark);
                _marks.Add(mark);
            }
        }
    }
}
