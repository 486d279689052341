/*
 * Lays a document's pages out as fixed-size page views in a wrap panel inside the scroll viewer.
 * `UpdateDocLayout` rebuilds every view whenever the document, view mode, size mode, zoom, border
 * colour or width changes. Page bitmaps are rendered lazily, only for views inside the viewport
 * and only when a view has no image yet. Mouse input on each page's overlay canvas is turned into
 * page points and goes to the edit tool, or to every plugin when no tool is set. Changes run as
 * transactions on two stacks, each followed by a full relayout; the current index and the scroll
 * position update each other, with a flag breaking the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.EditTools;
using PDFConverter.Pdf.Wpf.Events;
using PDFConverter.Pdf.Wpf.Extensions;
using PDFConverter.Pdf.Wpf.Plugins;
using PDFConverter.Pdf.Wpf.Transactions;

namespace PDFConverter.Pdf.Wpf.Controls
{
    /// <summary>
    /// Shows the pages of <see cref="Document"/> as rendered images in a scrolling panel, one or two a row
    /// (<see cref="ViewMode"/>), sized by <see cref="SizeMode"/> and <see cref="Zoom"/>. Mouse input on a page goes to
    /// <see cref="EditTool"/> (or, with none, to the <see cref="Plugins"/>) in page points. Changes pushed by
    /// <see cref="PushTransaction"/> can be undone and redone (also by Ctrl+Z / Ctrl+Y).
    /// </summary>
    public partial class PdfEditor : ScrollViewer
    {
        /// <summary>
        /// A new document clears both histories, resets the tool, returns to page 0 and rebuilds
        /// the layout (`OnDocumentChanged`).
        /// </summary>
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(nameof(Document), typeof(PdfDocument), typeof(PdfEditor), new PropertyMetadata(null, (d, e) => ((PdfEditor)d).OnDocumentChanged()));
        /// <summary>
        /// The old value is passed so the previous tool can drop its feedback before the new one
        /// takes over.
        /// </summary>
        public static readonly DependencyProperty EditToolProperty = DependencyProperty.Register(nameof(EditTool), typeof(IEditTool), typeof(PdfEditor), new PropertyMetadata(null, (d, e) => ((PdfEditor)d).OnEditToolChanged((IEditTool)e.OldValue, (IEditTool)e.NewValue)));
        /// <summary>
        /// Any change rebuilds all page views, since both the scale and the panel width depend on
        /// it.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register(nameof(ViewMode), typeof(ViewModes), typeof(PdfEditor), new PropertyMetadata(ViewModes.SingleContinuous, (d, e) => ((PdfEditor)d).UpdateDocLayout()));
        public static readonly DependencyProperty SizeModeProperty = DependencyProperty.Register(nameof(SizeMode), typeof(SizeModes), typeof(PdfEditor), new PropertyMetadata(SizeModes.FitWidth, (d, e) => ((PdfEditor)d).UpdateDocLayout()));
        /// <summary>
        /// A zoom change also relays out in the fit modes, where `GetScale` ignores the zoom, so
        /// the layout stays the same there.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(nameof(Zoom), typeof(double), typeof(PdfEditor), new FrameworkPropertyMetadata(100d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((PdfEditor)d).UpdateDocLayout()));
        /// <summary>
        /// Scrolling sets this with `SetCurrentValue`, so a two-way binding on it stays in place.
        /// </summary>
        public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(nameof(CurrentIndex), typeof(int), typeof(PdfEditor), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((PdfEditor)d).OnCurrentIndexChanged()));
        /// <summary>
        /// The back colour is baked into the rendered bitmaps, so only the images are dropped; the
        /// layout is kept.
        /// </summary>
        public static readonly DependencyProperty PageBackColorProperty = DependencyProperty.Register(nameof(PageBackColor), typeof(Color), typeof(PdfEditor), new PropertyMetadata(Colors.White, (d, e) => ((PdfEditor)d).ClearRenderBuffer()));
        /// <summary>
        /// Each view copies the border colour into its own brush when it is built, so a new colour
        /// needs new views.
        /// </summary>
        public static readonly DependencyProperty PageBorderColorProperty = DependencyProperty.Register(nameof(PageBorderColor), typeof(Color), typeof(PdfEditor), new PropertyMetadata(Colors.LightGray, (d, e) => ((PdfEditor)d).UpdateDocLayout()));

        /// <summary>
        /// Space in device-independent units around every page; the panel width, the fit scale and
        /// the scroll-to-page offset all allow for it.
        /// </summary>
        private const double PageMargin = 8;
        /// <summary>
        /// Transactions that implement IDisposable are disposed only when their stack is cleared
        /// through `ClearStack`.
        /// </summary>
        private readonly Stack<ITransaction> _undo = new Stack<ITransaction>();
        private readonly Stack<ITransaction> _redo = new Stack<ITransaction>();
        /// <summary>
        /// Built in page order, so an item's position equals its page index; `InvalidatePage`,
        /// `GetPageOverlay` and the coordinate methods rely on this.
        /// </summary>
        private readonly List<PageView> _views = new List<PageView>();
        /// <summary>
        /// Its width is set explicitly in `UpdateDocLayout` so that wrapping leaves one or two
        /// pages in each row.
        /// </summary>
        private readonly WrapPanel _panel = new WrapPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// True only while `OnScrolled` writes the current index, so `OnCurrentIndexChanged` does
        /// not scroll back or change visibility.
        /// </summary>
        private bool _scrollingToCurrent;

        public PdfEditor()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Focusable = true;
            Content = _panel;
            Plugins.CollectionChanged += Plugins_CollectionChanged;
            // Each scroll renders newly visible pages and, in continuous mode, moves the current
            // index to the top page.
            ScrollChanged += (s, e) => OnScrolled(e);
            SizeChanged += (s, e) =>
            {
                // In Zoom mode the scale does not depend on the control's size, so only width
                // changes in the fit modes rebuild the layout.
                if (SizeMode != SizeModes.Zoom && e.WidthChanged)
                {
                    UpdateDocLayout();
                }
            };
            // Ctrl+Z and Ctrl+Y reach these through the standard command gestures;
            // `RaiseUndoRedoChanged` makes WPF query `CanExecute` again.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, (s, e) => Undo(), (s, e) => e.CanExecute = CanUndo));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, (s, e) => Redo(), (s, e) => e.CanExecute = CanRedo));
        }

        /// <summary>
        /// Raised together with `CanRedoChanged` after every push, undo, redo and document change.
        /// </summary>
        public event EventHandler CanUndoChanged;

        public event EventHandler CanRedoChanged;

        /// <summary>A transaction was done again by <see cref="Redo"/>.</summary>
        public event EventHandler<TransactionDoneEventArgs> TransactionDone;

        /// <summary>A transaction was taken back by <see cref="Undo"/>.</summary>
        public event EventHandler<TransactionUndoneEventArgs> TransactionUndone;

        /// <summary>Pages left the document through a <see cref="DeletePagesTransaction"/>.</summary>
        public event EventHandler<PagesDeletedEventArgs> PagesDeleted;

        public PdfDocument Document
        {
            get => (PdfDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public IEditTool EditTool
        {
            get => (IEditTool)GetValue(EditToolProperty);
            set => SetValue(EditToolProperty, value);
        }

        public ViewModes ViewMode
        {
            get => (ViewModes)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public SizeModes SizeMode
        {
            get => (SizeModes)GetValue(SizeModeProperty);
            set => SetValue(SizeModeProperty, value);
        }

        /// <summary>Scale in percent in <see cref="SizeModes.Zoom"/>: 100 shows a page at its size (72 points an inch).</summary>
        public double Zoom
        {
            get => (double)GetValue(ZoomProperty);
            set => SetValue(ZoomProperty, value);
        }

        /// <summary>The page at the top of the view; setting it scrolls there.</summary>
        public int CurrentIndex
        {
            get => (int)GetValue(CurrentIndexProperty);
            set => SetValue(CurrentIndexProperty, value);
        }

        public Color PageBackColor
        {
            get => (Color)GetValue(PageBackColorProperty);
            set => SetValue(PageBackColorProperty, value);
        }

        public Color PageBorderColor
        {
            get => (Color)GetValue(PageBorderColorProperty);
            set => SetValue(PageBorderColorProperty, value);
        }

        public ObservableCollection<PdfEditorPlugin> Plugins { get; } = new ObservableCollection<PdfEditorPlugin>();

        public bool CanUndo => _undo.Count > 0;

        public bool CanRedo => _redo.Count > 0;

        /// <summary>Does <paramref name="transaction"/> on the document and keeps it for <see cref="Undo"/>; the redo list is dropped.</summary>
        public void PushTransaction(ITransaction transaction)
        {
            // Without a document the transaction is neither run nor kept.
            if (Document == null)
            {
                return;
            }
            // Runs before it is stored, so if `Do` throws, nothing is pushed and the redo history
            // survives.
            Run(transaction, true);
            _undo.Push(transaction);
            // A new change makes the undone ones unreachable, so they are disposed and dropped.
            ClearStack(_redo);
            RaiseUndoRedoChanged();
        }

        public void Undo()
        {
            if (!CanUndo || Document == null)
            {
                return;
            }
            // Pop first, so a later undo continues with the next older change.
            var transaction = _undo.Pop();
            Run(transaction, false);
            _redo.Push(transaction);
            RaiseUndoRedoChanged();
            // Raised after the stacks change, so handlers already see the new `CanUndo` and
            // `CanRedo`.
            TransactionUndone?.Invoke(this, new TransactionUndoneEventArgs(transaction));
        }

        public void Redo()
        {
            if (!CanRedo || Document == null)
            {
                return;
            }
            var transaction = _redo.Pop();
            Run(transaction, true);
            _undo.Push(transaction);
            RaiseUndoRedoChanged();
            TransactionDone?.Invoke(this, new TransactionDoneEventArgs(transaction));
        }

        /// <summary>Sends a named event to the handlers of <c>CustomEvent</c> (e.g. "PageEditChanged").</summary>
        public void RaiseCustomEvent(string eventName, object data) => OnCustomEvent(eventName, data);

        partial void OnCustomEvent(string eventName, object data);

        /// <summary>Turns the page at <paramref name="pageIndex"/> to <paramref name="rotate"/>, as an undoable change.</summary>
        public void RotatePage(int pageIndex, PageRotate rotate) => PushTransaction(new RotatePagesTransaction(new[] { pageIndex }, rotate));

        /// <summary>Builds the page views again from the document, the view mode and the size.</summary>
        public void UpdateDocLayout()
        {
            // A full rebuild: all views and their images are discarded, so every visible page
            // renders again.
            _panel.Children.Clear();
            _views.Clear();
            var document = Document;
            if (document == null || document.IsDisposed)
            {
                return;
            }
            // One scale serves all pages; in the fit modes it comes from the current page.
            double scale = GetScale(document);
            bool twoUp = ViewMode.HasFlag(ViewModes.Double);
            // NaN means automatic width; it is reset before the new width is worked out from the
            // views.
            _panel.Width = double.NaN;
            for (int i = 0; i < document.Pages.Count; i++)
            {
                var page = document.Pages[i];
                // Page sizes are in points (72 an inch) and are multiplied by the scale and 96/72
                // to get device-independent units; for example, 595 × 842 points at scale 1 gives
                // about 793 × 1123.
                var view = new PageView(this, i, page.Width * scale * 96 / 72, page.Height * scale * 96 / 72);
                _views.Add(view);
                _panel.Children.Add(view);
            }
            if (twoUp && _views.Count > 0)
            {
                // The first two views plus their margins, plus 1, make a row that fits exactly two
                // pages; for example, two 793-wide pages give 2 × (793 + 16) + 1 = 1619.
                _panel.Width = _views.Take(2).Sum(v => v.Width + 2 * PageMargin) + 1;
            }
            else if (_views.Count > 0)
            {
                // The widest page plus its margins, so each row holds one page.
                _panel.Width = _views.Max(v => v.Width) + 2 * PageMargin;
            }
            // Visibility is applied before rendering, so collapsed pages are skipped.
            ShowOnlyCurrentIfPaged();
            // Deferred to background priority so layout has run and the view positions used by
            // `RenderVisiblePages` are valid.
            Dispatcher.BeginInvoke(new Action(RenderVisiblePages), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>Drops the rendered page images; visible pages render again.</summary>
        public void ClearRenderBuffer()
        {
            foreach (var view in _views)
            {
                // A null image marks the view for rendering; `RenderVisiblePages` skips views that
                // already have one.
                view.Image.Source = null;
            }
            // Before the control is loaded there is no viewport; rendering waits for the first
            // layout or scroll.
            if (IsLoaded)
            {
                Dispatcher.BeginInvoke(new Action(RenderVisiblePages), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>Renders the page at <paramref name="pageIndex"/> again, e.g. after a tool changed it.</summary>
        public void InvalidatePage(int pageIndex)
        {
            // An index outside the views is ignored.
            if (pageIndex >= 0 && pageIndex < _views.Count)
            {
                _views[pageIndex].Image.Source = null;
                // Renders at once, but only if the page lies in the viewport.
                RenderVisiblePages();
            }
        }

        /// <summary>The canvas over the page at <paramref name="pageIndex"/> on which tools draw their feedback.</summary>
        public Canvas GetPageOverlay(int pageIndex) => pageIndex >= 0 && pageIndex < _views.Count ? _views[pageIndex].Overlay : null;

        /// <summary>A point in page points as a point of the page's view.</summary>
        public Point PageToView(int pageIndex, FS_POINTF point)
        {
            var view = _views[pageIndex];
            // The view's size, cut to whole units, is used as the device rectangle at offset 0
            // with rotation 0.
            var p = Document.Pages[pageIndex].PageToDevice(0, 0, (int)view.Width, (int)view.Height, point.x, point.y);
            return new Point(p.X, p.Y);
        }

        /// <summary>A point of the page's view in page points.</summary>
        public FS_POINTF ViewToPage(int pageIndex, Point point)
        {
            var view = _views[pageIndex];
            // The view point is cut to whole units, so page positions move in one-unit steps of
            // the view.
            return Document.Pages[pageIndex].DeviceToPage(0, 0, (int)view.Width, (int)view.Height, (int)point.X, (int)point.Y);
        }

        public void SetVerticalOffset(double offset) => ScrollToVerticalOffset(offset);

        public void SetHorizontalOffset(double offset) => ScrollToHorizontalOffset(offset);

        /// <summary>Scrolls so the page at <paramref name="pageIndex"/> is at the top.</summary>
        public void ScrollToPage(int pageIndex)
        {
            // Out-of-range indexes are ignored.
            if (pageIndex < 0 || pageIndex >= _views.Count)
            {
                return;
            }
            var view = _views[pageIndex];
            // A collapsed view (paged mode, or before the control is shown) has no position to
            // scroll to.
            if (!view.IsVisible)
            {
                return;
            }
            // The view's top in panel coordinates; subtracting the margin keeps the gap above the
            // page in sight, and the result is clamped at 0.
            var top = view.TransformToAncestor(_panel).Transform(new Point(0, 0)).Y;
            ScrollToVerticalOffset(Math.Max(0, top - PageMargin));
        }

        private double GetScale(PdfDocument document)
        {
            // Zoom is a percentage, so 150 gives 1.5; a zero or negative zoom falls back to 1.
            if (SizeMode == SizeModes.Zoom || document.Pages.Count == 0)
            {
                return Zoom > 0 ? Zoom / 100 : 1;
            }
            // The current index is clamped into the page range, and that page's size sets the
            // scale for every page.
            var page = document.Pages[Math.Min(Math.Max(CurrentIndex, 0), document.Pages.Count - 1)];
            int perRow = ViewMode.HasFlag(ViewModes.Double) ? 2 : 1;
            // Before layout `ActualWidth` is 0, so 800 × 600 is assumed; the scrollbar width and
            // the margins of each page in a row are subtracted.
            double width = (ActualWidth > 0 ? ActualWidth : 800) - SystemParameters.VerticalScrollBarWidth - perRow * 2 * PageMargin;
            double height = (ActualHeight > 0 ? ActualHeight : 600) - 2 * PageMargin;
            // For example, a width of 1000 gives 1000 − 17 (a typical scrollbar) − 16 = 967; a
            // 595-point page is about 793 units wide, so the scale is about 1.22.
            double byWidth = width / perRow / (page.Width * 96 / 72);
            double byHeight = height / (page.Height * 96 / 72);
            // FitWidth uses the width alone; the other fit mode takes the smaller of the two so
            // the whole page fits. The scale never drops below 0.05.
            return Math.Max(0.05, SizeMode == SizeModes.FitWidth ? byWidth : Math.Min(byWidth, byHeight));
        }

        private void Run(ITransaction transaction, bool doIt)
        {
            if (doIt)
            {
                transaction.Do(Document);
            }
            else
            {
                transaction.Undo(Document);
            }
            // A transaction can add, remove or resize pages, so every view is rebuilt.
            UpdateDocLayout();
            // After pages are deleted the index can point past the end; it moves to the last page,
            // or to 0 when the document is empty.
            if (CurrentIndex >= Document.Pages.Count)
            {
                CurrentIndex = Math.Max(0, Document.Pages.Count - 1);
            }
            // Raised only when a deletion is done (push or redo), not when it is undone.
            if (doIt && transaction is DeletePagesTransaction delete)
            {
                PagesDeleted?.Invoke(this, new PagesDeletedEventArgs(delete.PageIndexList));
            }
        }

        private void RaiseUndoRedoChanged()
        {
            CanUndoChanged?.Invoke(this, EventArgs.Empty);
            CanRedoChanged?.Invoke(this, EventArgs.Empty);
            // Makes WPF query `CanExecute` of the undo and redo command bindings again, so bound
            // buttons update.
            CommandManager.InvalidateRequerySuggested();
        }

        private static void ClearStack(Stack<ITransaction> stack)
        {
            // Only transactions that implement IDisposable are disposed; all of them are then
            // removed.
            foreach (var transaction in stack.OfType<IDisposable>())
            {
                transaction.Dispose();
            }
            stack.Clear();
        }

        private void OnDocumentChanged()
        {
            // The history belongs to the previous document and cannot apply to the new one.
            ClearStack(_undo);
            ClearStack(_redo);
            RaiseUndoRedoChanged();
            EditTool?.Reset();
            // `SetCurrentValue` keeps any binding on the property.
            SetCurrentValue(CurrentIndexProperty, 0);
            UpdateDocLayout();
        }

        private void OnEditToolChanged(IEditTool oldTool, IEditTool newTool)
        {
            // The old tool removes its feedback from the page overlays.
            oldTool?.Reset();
            if (newTool != null)
            {
                // The tool gets its back-reference here, before it receives any mouse input.
                newTool.PdfEditor = this;
            }
            // The cross cursor shows while a tool is active; null restores the default.
            Cursor = newTool == null ? null : Cursors.Cross;
        }

        private void Plugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // `OldItems` is null for an Add, so an empty array stands in.
            foreach (PdfEditorPlugin plugin in e.OldItems ?? new PdfEditorPlugin[0])
            {
                plugin.Detach();
            }
            foreach (PdfEditorPlugin plugin in e.NewItems ?? new PdfEditorPlugin[0])
            {
                plugin.Attach(this);
            }
            // A plugin coming or going can change the tint.
            UpdateOverlays();
        }

        /// <summary>Paints each page's tint from the plugins again (e.g. after a plugin's background changed).</summary>
        public void UpdateOverlays()
        {
            // The first non-null `PageTint` in plugin order wins; with none, the fill is null and
            // the page shows no tint.
            Brush tint = Plugins.Select(p => p.PageTint).FirstOrDefault(b => b != null);
            foreach (var view in _views)
            {
                view.Tint.Fill = tint;
            }
        }

        private void OnCurrentIndexChanged()
        {
            // The document's own current page follows only for indexes that are in range.
            if (Document != null && CurrentIndex >= 0 && CurrentIndex < Document.Pages.Count)
            {
                Document.Pages.CurrentIndex = CurrentIndex;
            }
            // A change made by scrolling is already in view, so it neither scrolls nor changes
            // visibility.
            if (!_scrollingToCurrent)
            {
                ShowOnlyCurrentIfPaged();
                ScrollToPage(CurrentIndex);
            }
        }

        /// <summary>Without <see cref="ViewModes.Continuous"/> only the current page (or spread) is shown.</summary>
        private void ShowOnlyCurrentIfPaged()
        {
            bool paged = !ViewMode.HasFlag(ViewModes.Continuous);
            // In double mode a spread starts at an even index; for example, index 5 gives 5 − 1 =
            // 4, so pages 4 and 5 show.
            int first = ViewMode.HasFlag(ViewModes.Double) ? CurrentIndex - CurrentIndex % 2 : CurrentIndex;
            int count = ViewMode.HasFlag(ViewModes.Double) ? 2 : 1;
            for (int i = 0; i < _views.Count; i++)
            {
                // In continuous mode every view is visible.
                _views[i].Visibility = !paged || (i >= first && i < first + count) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnScrolled(ScrollChangedEventArgs e)
        {
            // Renders on every scroll, in paged mode too.
            RenderVisiblePages();
            if (!ViewMode.HasFlag(ViewModes.Continuous))
            {
                return;
            }
            // Views are in page order, so this is the first page whose bottom is below the
            // viewport's top, that is, the topmost page at least partly shown.
            var top = _views.FirstOrDefault(v => v.IsVisible && v.TransformToAncestor(this).Transform(new Point(0, v.Height)).Y > 0);
            if (top != null && top.PageIndex != CurrentIndex)
            {
                // The property callback runs synchronously, so the flag is set exactly while
                // `OnCurrentIndexChanged` runs.
                _scrollingToCurrent = true;
                SetCurrentValue(CurrentIndexProperty, top.PageIndex);
                _scrollingToCurrent = false;
            }
        }

        /// <summary>Renders the pages in the viewport that have no image yet.</summary>
        private void RenderVisiblePages()
        {
            var document = Document;
            if (document == null || document.IsDisposed)
            {
                return;
            }
            foreach (var view in _views)
            {
                // Skips views that are already rendered, collapsed, or left over from before pages
                // were removed.
                if (view.Image.Source != null || !view.IsVisible || view.PageIndex >= document.Pages.Count)
                {
                    continue;
                }
                // The view's bounds in viewer coordinates; any overlap with the viewport, even a
                // partial one, is enough to render.
                var bounds = view.TransformToAncestor(this).TransformBounds(new Rect(0, 0, view.Width, view.Height));
                if (bounds.Bottom < 0 || bounds.Top > ActualHeight || bounds.Right < 0 || bounds.Left > ActualWidth)
                {
                    continue;
                }
                // The bitmap is as many pixels as the view has device-independent units, with the
                // page back colour painted into it.
                view.Image.Source = document.Pages[view.PageIndex].RenderImage((int)view.Width, (int)view.Height, PageBackColor);
            }
        }

        /// <summary>
        /// The `kind` value is 0 for press, 1 for move and 2 for release, as sent by `PageView`.
        /// </summary>
        private void OnPageMouse(PageView view, MouseEventArgs e, int kind)
        {
            if (Document == null)
            {
                return;
            }
            // Converted once here, so tools and plugins see only page points.
            var point = ViewToPage(view.PageIndex, e.GetPosition(view));
            if (kind == 0)
            {
                // Focus is taken so Ctrl+Z and Ctrl+Y reach the editor. Capture keeps move and
                // release events coming to this page during a drag, even outside the page.
                Focus();
                view.Overlay.CaptureMouse();
            }
            else if (kind == 2)
            {
                view.Overlay.ReleaseMouseCapture();
            }
            // The tool receives the input alone; plugins get it only when no tool is set.
            if (EditTool != null)
            {
                Send(EditTool, view.PageIndex, point, kind);
            }
            else
            {
                foreach (var plugin in Plugins)
                {
                    Send(plugin, view.PageIndex, point, kind);
                }
            }
        }

        private static void Send(IMouseTarget target, int pageIndex, FS_POINTF point, int kind)
        {
            switch (kind)
            {
                case 0:
                    target.OnMouseDown(pageIndex, point);
                    break;
                case 1:
                    target.OnMouseMove(pageIndex, point);
                    break;
                // Any kind other than 0 or 1 counts as a release.
                default:
                    target.OnMouseUp(pageIndex, point);
                    break;
            }
        }

        /// <summary>One page: its image, the plugins' tint over it and the tools' canvas on top.</summary>
        private sealed class PageView : Border
        {
            /// <summary>
            /// Children stack in order: the image at the bottom, the tint, which ignores hits, and
            /// the overlay on top, which takes the mouse.
            /// </summary>
            public PageView(PdfEditor editor, int pageIndex, double width, double height)
            {
                PageIndex = pageIndex;
                Width = width;
                Height = height;
                Margin = new Thickness(PageMargin);
                BorderThickness = new Thickness(1);
                BorderBrush = new SolidColorBrush(editor.PageBorderColor);
                Tint = new Rectangle { IsHitTestVisible = false, Fill = editor.Plugins.Select(p => p.PageTint).FirstOrDefault(b => b != null) };
                // The transparent background lets the canvas receive hits over its whole area (a
                // null background is not hit-tested). Clipping keeps tool drawings inside the
                // page.
                Overlay = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };
                Overlay.MouseLeftButtonDown += (s, e) => editor.OnPageMouse(this, e, 0);
                Overlay.MouseMove += (s, e) => editor.OnPageMouse(this, e, 1);
                Overlay.MouseLeftButtonUp += (s, e) => editor.OnPageMouse(this, e, 2);
                var grid = new Grid();
                grid.Children.Add(Image);
                grid.Children.Add(Tint);
                grid.Children.Add(Overlay);
                Child = grid;
            }

            public int PageIndex { get; }

            /// <summary>
            /// Fill stretches the bitmap to the view's size.
            /// </summary>
            public Image Image { get; } = new Image { Stretch = Stretch.Fill };

            public Rectangle Tint { get; }

            public Canvas Overlay { get; }
        }
    }

    /// <summary>What receives the editor's mouse input on a page, in page points.</summary>
    public interface IMouseTarget
    {
        void OnMouseDown(int pageIndex, FS_POINTF point);

        void OnMouseMove(int pageIndex, FS_POINTF point);

        void OnMouseUp(int pageIndex, FS_POINTF point);
    }
}
