/*
 * Lays out an ItemsControl's items as fixed-size cells in rows that fill left to right, and
 * creates containers only for rows near the viewport; the panel is its own IScrollInfo.
 * MeasureOverride first lets UpdateScrollInfo recompute items per row, extent and viewport. It
 * then derives the visible rows from the vertical offset and adds buffer rows. CleanupItems then
 * recycles or removes containers outside that item range, and RealizeItems generates and measures
 * the ones inside it. ArrangeOverride places each realized child from its item index alone. The
 * offset setters clamp with CoerceOffset and invalidate measure, so every scroll leads to a new
 * measure pass that changes which items are realized.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PDFConverter.Controls;
public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo {
	#region ItemWidth DependencyProperty

	/// <summary>
	/// IsValidItemDimension rejects zero, negative, NaN and infinite values, so the divisions by
	/// cell width and height in measure and scrolling never divide by zero; a change re-runs
	/// measure and arrange.
	/// </summary>
	public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(
		"ItemWidth",
		typeof(double),
		typeof(VirtualizingWrapPanel),
		new FrameworkPropertyMetadata(DefaultItemWidth,
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange),
		IsValidItemDimension);

	public double ItemWidth {
		get => (double)GetValue(ItemWidthProperty);
		set => SetValue(ItemWidthProperty, value);
	}

	#endregion

	#region ItemHeight DependencyProperty

	/// <summary>
	/// Validated and invalidating in the same way as ItemWidth.
	/// </summary>
	public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
		"ItemHeight",
		typeof(double),
		typeof(VirtualizingWrapPanel),
		new FrameworkPropertyMetadata(DefaultItemHeight,
			FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange),
		IsValidItemDimension);

	public double ItemHeight {
		get => (double)GetValue(ItemHeightProperty);
		set => SetValue(ItemHeightProperty, value);
	}

	#endregion

	#region Fields

	private const int MinimumItemsPerRow = 1;
	private const int MinimumVisibleRowCount = 1;
	/// <summary>
	/// Rows realized beyond the visible range on each side; MeasureOverride takes the maximum of
	/// this and MinimumVisibleRowCount, so at least one buffer row is kept.
	/// </summary>
	private const int CacheRowCount = 1;
	private const double DefaultItemWidth = 180;
	private const double DefaultItemHeight = 270;
	/// <summary>
	/// Lower bound in pixels for line and wheel steps, and the whole step for horizontal line and
	/// wheel scrolling.
	/// </summary>
	private const double MinimumScrollDelta = 16;

	/// <summary>
	/// State shared by measure, arrange and the IScrollInfo members: extent, viewport and
	/// itemsPerRow are written by UpdateScrollInfo, and offset by the two offset setters and the
	/// clamping in UpdateScrollInfo.
	/// </summary>
	private Size extent;
	private Size viewport;
	private Point offset;
	private Size itemSize;
	/// <summary>
	/// Starts at 1, so the division and modulo in ArrangeOverride and MakeVisible are defined even
	/// before the first measure.
	/// </summary>
	private int itemsPerRow = MinimumItemsPerRow;

	#endregion

	#region Overrides

	protected override Size MeasureOverride(Size availableSize) {
		ItemsControl itemsOwner = ItemsControl.GetItemsOwner(this);
		// Without an owning ItemsControl there is nothing to virtualize, so the panel just takes
		// the space offered.
		if (itemsOwner == null) {
			return availableSize;
		}

		IItemContainerGenerator generator = GetItemContainerGenerator(itemsOwner);
		if (generator == null) {
			return availableSize;
		}

		// The cell size is re-read from the dependency properties on every pass, which also
		// restores it after OnItemsChanged has cleared it on a Reset.
		itemSize = new Size(ItemWidth, ItemHeight);
		int itemCount = itemsOwner.Items.Count;
		// With no items, the extent becomes empty, and a range of 0 to -1 makes CleanupItems
		// release every realized container, because no index lies inside an inverted range.
		if (itemCount == 0) {
			UpdateScrollInfo(availableSize, 0);
			CleanupItems(itemsOwner, generator, 0, -1);
			return GetDesiredSize(availableSize);
		}

		UpdateScrollInfo(availableSize, itemCount);

		// Example: ItemHeight 270, offset.Y 600, viewport height 500 give firstVisibleRow =
		// floor(2.22) = 2, visibleRowOffset = 60, visibleRowCount = ceil(560 / 270) = 3 and
		// lastVisibleRow = 4.
		int firstVisibleRow = Math.Max(0, (int)Math.Floor(offset.Y / itemSize.Height));
		double visibleRowOffset = offset.Y - firstVisibleRow * itemSize.Height;
		int visibleRowCount = Math.Max(MinimumVisibleRowCount,
			(int)Math.Ceiling((visibleRowOffset + viewport.Height) / itemSize.Height));
		int lastVisibleRow = firstVisibleRow + visibleRowCount - 1;

		// Continuing the example with one buffer row and 4 items per row: the buffered rows are 1
		// to 5, so firstItemIndex = 4 and lastItemIndex = min(itemCount - 1, 6 * 4 - 1) = 23, the
		// last index of row 5.
		int bufferedFirstRow = Math.Max(0, firstVisibleRow - Math.Max(MinimumVisibleRowCount, CacheRowCount));
		int bufferedLastRow = lastVisibleRow + Math.Max(MinimumVisibleRowCount, CacheRowCount);
		int firstItemIndex = bufferedFirstRow * itemsPerRow;
		int lastItemIndex = Math.Min(itemCount - 1, ((bufferedLastRow + MinimumVisibleRowCount) * itemsPerRow) - 1);

		// Cleanup runs before realization, so a recycling generator can hand containers leaving
		// the range back out for items entering it.
		CleanupItems(itemsOwner, generator, firstItemIndex, lastItemIndex);
		RealizeItems(generator, firstItemIndex, lastItemIndex);

		return GetDesiredSize(availableSize);
	}

	protected override Size ArrangeOverride(Size finalSize) {
		ItemsControl itemsOwner = ItemsControl.GetItemsOwner(this);
		if (itemsOwner == null) {
			return finalSize;
		}

		for (int i = 0; i < InternalChildren.Count; i++) {
			int itemIndex = itemsOwner.ItemContainerGenerator.IndexFromContainer(InternalChildren[i]);
			// Children the generator cannot map to an item are skipped and not arranged here.
			if (itemIndex < 0) {
				continue;
			}

			// Example: with 4 items per row, ItemWidth 180 and ItemHeight 270, index 9 lands in
			// row 2 and column 1, at left 180 - offset.X and top 540 - offset.Y.
			int rowIndex = itemIndex / itemsPerRow;
			double left = ((itemIndex % itemsPerRow) * itemSize.Width) - offset.X;
			double top = (rowIndex * itemSize.Height) - offset.Y;
			InternalChildren[i].Arrange(new Rect(left, top, itemSize.Width, itemSize.Height));
		}

		return finalSize;
	}

	protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args) {
		base.OnItemsChanged(sender, args);

		// A Reset clears the cached cell size, and MeasureOverride reads it again from the
		// properties. Every change, whatever its action, schedules a new measure, so the realized
		// range is recomputed.
		if (args.Action == NotifyCollectionChangedAction.Reset) {
			itemSize = Size.Empty;
		}

		InvalidateMeasure();
	}

	#endregion

	#region Methods

	private void RealizeItems(IItemContainerGenerator generator, int firstItemIndex, int lastItemIndex) {
		// An inverted range means there is nothing to realize, which is the case when
		// lastItemIndex ends below firstItemIndex.
		if (firstItemIndex > lastItemIndex) {
			return;
		}

		// The generator position of the first item decides where its container goes among
		// InternalChildren, so children stay in the same order as their items.
		GeneratorPosition startPosition = generator.GeneratorPositionFromIndex(firstItemIndex);
		int childInsertIndex = GetChildInsertIndex(startPosition);

		// The true argument lets generation start at an item that is already realized; disposing
		// the returned object ends the generation batch.
		using (generator.StartAt(startPosition, GeneratorDirection.Forward, true)) {
			for (int itemIndex = firstItemIndex; itemIndex <= lastItemIndex; itemIndex++, childInsertIndex++) {
				if (generator.GenerateNext(out bool isNewlyRealized) is UIElement child) {
					int existingChildIndex = InternalChildren.IndexOf(child);
					// A container the generator reports as not new, but which is absent from
					// InternalChildren, is handled like a new one: it is inserted and prepared
					// again.
					bool isNewlyRealizedContainer = !isNewlyRealized && existingChildIndex < 0;

					if (isNewlyRealized || isNewlyRealizedContainer) {
						// Only containers not already present are inserted, which keeps each child
						// in InternalChildren once.
						if (existingChildIndex < 0) {
							InsertGeneratedChild(childInsertIndex, child);
						}

						generator.PrepareItemContainer(child);
					}

					// Every container in range, new or reused, is measured at the fixed cell size.
					child.Measure(itemSize);
				}
			}
		}
	}

	private void CleanupItems(ItemsControl itemsOwner, IItemContainerGenerator generator, int firstItemIndex, int lastItemIndex) {
		IRecyclingItemContainerGenerator recyclingGenerator = generator as IRecyclingItemContainerGenerator;
		// Walks backwards, so removing a child does not shift the indexes still to be visited.
		for (int i = InternalChildren.Count - 1; i >= 0; i--) {
			UIElement child = InternalChildren[i];
			int itemIndex = itemsOwner.ItemContainerGenerator.IndexFromContainer(child);
			// Children with no item index, or whose item lies inside the kept range, are left in
			// place.
			if (itemIndex < 0 || itemIndex >= firstItemIndex && itemIndex <= lastItemIndex) {
				continue;
			}

			GeneratorPosition position = generator.GeneratorPositionFromIndex(itemIndex);
			// A negative generator index is skipped, and the child is not removed.
			if (position.Index < 0) {
				continue;
			}

			// A recycling generator keeps the container for reuse, while a plain one discards it;
			// in both cases the child then leaves InternalChildren.
			if (recyclingGenerator != null) {
				recyclingGenerator.Recycle(position, 1);
			} else {
				generator.Remove(position, 1);
			}

			RemoveInternalChildRange(i, 1);
		}
	}

	/// <summary>
	/// Prefers the panel's own generator and only falls back to the owner's when the panel has
	/// none.
	/// </summary>
	private IItemContainerGenerator GetItemContainerGenerator(ItemsControl itemsOwner) {
		IItemContainerGenerator generator = ItemContainerGenerator;
		if (generator == null) {
			if (itemsOwner == null) {
				return null;
			}

			generator = itemsOwner.ItemContainerGenerator;
		}

		return generator;
	}

	private void InsertGeneratedChild(int childIndex, UIElement child) {
		// Clamps the index into 0 to Count, so an index at or past the end appends rather than
		// inserting out of range.
		int insertIndex = Math.Max(0, Math.Min(childIndex, InternalChildren.Count));
		if (insertIndex == InternalChildren.Count) {
			AddInternalChild(child);
			return;
		}

		InsertInternalChild(insertIndex, child);
	}

	private static int GetChildInsertIndex(GeneratorPosition generatorPosition) {
		// Offset 0 means the position is on a realized container, so its index is the slot. A
		// non-zero offset counts forward from the realized container before it, so the new child
		// goes one slot later; the constant added is 1.
		return generatorPosition.Offset == 0
			? generatorPosition.Index
			: generatorPosition.Index + MinimumVisibleRowCount;
	}

	private void UpdateScrollInfo(Size availableSize, int itemCount) {
		// In an infinite direction the viewport falls back to one cell, which for width means one
		// item per row.
		double availableWidth = double.IsInfinity(availableSize.Width) ? itemSize.Width : Math.Max(0, availableSize.Width);
		double availableHeight = double.IsInfinity(availableSize.Height) ? itemSize.Height : Math.Max(0, availableSize.Height);

		// Example: a width of 750 with ItemWidth 180 gives floor(4.17) = 4 per row. Ten items then
		// make ceil(10 / 4) = 3 rows, an extent of max(750, 720) by 3 * 270, that is 750 by 810.
		itemsPerRow = Math.Max(MinimumItemsPerRow, (int)Math.Floor(availableWidth / itemSize.Width));
		int rowCount = itemCount == 0 ? 0 : (int)Math.Ceiling((double)itemCount / itemsPerRow);

		Size newViewport = new Size(availableWidth, availableHeight);
		Size newExtent = new Size(Math.Max(availableWidth, itemsPerRow * itemSize.Width), rowCount * itemSize.Height);
		// Offsets are clamped on every pass, so a shrinking extent cannot leave the view scrolled
		// past the end. The ScrollViewer is only told to refresh when the viewport or extent
		// actually changed.
		bool scrollInfoChanged = newViewport != viewport || newExtent != extent;

		viewport = newViewport;
		extent = newExtent;
		offset.X = CoerceOffset(offset.X, extent.Width, viewport.Width);
		offset.Y = CoerceOffset(offset.Y, extent.Height, viewport.Height);

		if (scrollInfoChanged) {
			ScrollOwner?.InvalidateScrollInfo();
		}
	}

	/// <summary>
	/// In an infinite direction the panel asks for its full extent; otherwise it fills the space it
	/// was offered.
	/// </summary>
	private Size GetDesiredSize(Size availableSize) {
		return new Size(
			double.IsInfinity(availableSize.Width) ? extent.Width : availableSize.Width,
			double.IsInfinity(availableSize.Height) ? extent.Height : availableSize.Height);
	}

	/// <summary>
	/// NaN and negative values go to 0; otherwise the offset is capped at extent minus viewport, or
	/// at 0 when the content fits. Example: extent 810, viewport 500 and a request of 400 give 310.
	/// </summary>
	private static double CoerceOffset(double value, double extentValue, double viewportValue) {
		if (double.IsNaN(value) || value < 0) {
			return 0;
		}

		return Math.Min(value, Math.Max(0, extentValue - viewportValue));
	}

	private static bool IsValidItemDimension(object value) {
		return value is double dimension && dimension > 0 && !double.IsInfinity(dimension) && !double.IsNaN(dimension);
	}

	/// <summary>
	/// A WheelScrollLines setting of zero or less scrolls a full viewport. Otherwise each wheel
	/// line moves one row height, with at least MinimumScrollDelta in total.
	/// </summary>
	private double GetMouseWheelScrollDelta() {
		int wheelScrollLines = SystemParameters.WheelScrollLines;
		if (wheelScrollLines <= 0) {
			return viewport.Height;
		}

		return Math.Max(MinimumScrollDelta, itemSize.Height * wheelScrollLines);
	}

	#endregion

	#region Scrolling

	/// <summary>
	/// Set by the owning ScrollViewer; when a flag is false, the matching setter forces that offset
	/// to 0.
	/// </summary>
	public bool CanHorizontallyScroll { get; set; }
	public bool CanVerticallyScroll { get; set; }
	public double ExtentHeight => extent.Height;
	public double ExtentWidth => extent.Width;
	public double HorizontalOffset => offset.X;
	public ScrollViewer ScrollOwner { get; set; }
	public double VerticalOffset => offset.Y;
	public double ViewportHeight => viewport.Height;
	public double ViewportWidth => viewport.Width;

	public void LineUp() {
		// A line step moves one row height, but never less than MinimumScrollDelta; the setter
		// clamps the result.
		SetVerticalOffset(VerticalOffset - Math.Max(MinimumScrollDelta, itemSize.Height));
	}

	public void LineDown() {
		SetVerticalOffset(VerticalOffset + Math.Max(MinimumScrollDelta, itemSize.Height));
	}

	public void LineLeft() {
		SetHorizontalOffset(HorizontalOffset - MinimumScrollDelta);
	}

	public void LineRight() {
		SetHorizontalOffset(HorizontalOffset + MinimumScrollDelta);
	}

	public void MouseWheelUp() {
		SetVerticalOffset(VerticalOffset - GetMouseWheelScrollDelta());
	}

	public void MouseWheelDown() {
		SetVerticalOffset(VerticalOffset + GetMouseWheelScrollDelta());
	}

	public void MouseWheelLeft() {
		SetHorizontalOffset(HorizontalOffset - MinimumScrollDelta);
	}

	public void MouseWheelRight() {
		SetHorizontalOffset(HorizontalOffset + MinimumScrollDelta);
	}

	public void PageUp() {
		// A page step moves one viewport height or width, and the setter keeps the result within
		// range.
		SetVerticalOffset(VerticalOffset - viewport.Height);
	}

	public void PageDown() {
		SetVerticalOffset(VerticalOffset + viewport.Height);
	}

	public void PageLeft() {
		SetHorizontalOffset(HorizontalOffset - viewport.Width);
	}

	public void PageRight() {
		SetHorizontalOffset(HorizontalOffset + viewport.Width);
	}

	public Rect MakeVisible(Visual visual, Rect rectangle) {
		DependencyObject descendant = visual;
		// Climbs from the given visual to the direct child of this panel. If no such child is
		// found, the rectangle comes back unchanged and nothing scrolls.
		while (descendant != null && VisualTreeHelper.GetParent(descendant) != this) {
			descendant = VisualTreeHelper.GetParent(descendant);
		}

		int childIndex = descendant is UIElement child ? InternalChildren.IndexOf(child) : -1;
		if (childIndex < 0) {
			return rectangle;
		}

		// Turning a child index into an item index through a generator position with offset 0
		// depends on InternalChildren being kept in generator order, which RealizeItems maintains.
		int itemIndex = ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(childIndex, 0));
		double itemTop = (itemIndex / itemsPerRow) * itemSize.Height;
		double itemBottom = itemTop + itemSize.Height;

		// Scrolls only as far as needed: to the item's top when it sits above the view, or until
		// its bottom meets the viewport bottom when it sits below.
		if (itemTop < VerticalOffset) {
			SetVerticalOffset(itemTop);
		} else if (itemBottom > VerticalOffset + ViewportHeight) {
			SetVerticalOffset(itemBottom - ViewportHeight);
		}

		// The returned rectangle is in viewport coordinates after any scrolling, and covers one
		// cell starting at x 0.
		return new Rect(0, itemTop - VerticalOffset, itemSize.Width, itemSize.Height);
	}

	public void SetHorizontalOffset(double horizontalOffset) {
		double newOffset = CanHorizontallyScroll
			? CoerceOffset(horizontalOffset, extent.Width, viewport.Width)
			: 0;
		// Changes smaller than double.Epsilon are ignored, so a request that clamps back to the
		// current offset causes no invalidation.
		if (Math.Abs(newOffset - offset.X) < double.Epsilon) {
			return;
		}

		offset.X = newOffset;
		ScrollOwner?.InvalidateScrollInfo();
		// Measure, not just arrange, must be invalidated, because the realized range is worked out
		// in MeasureOverride.
		InvalidateMeasure();
	}

	public void SetVerticalOffset(double verticalOffset) {
		double newOffset = CanVerticallyScroll
			? CoerceOffset(verticalOffset, extent.Height, viewport.Height)
			: 0;
		// As in SetHorizontalOffset, an unchanged offset after clamping returns early.
		if (Math.Abs(newOffset - offset.Y) < double.Epsilon) {
			return;
		}

		offset.Y = newOffset;
		ScrollOwner?.InvalidateScrollInfo();
		// A new vertical offset changes which rows are visible, so the next measure pass realizes
		// and recycles containers to match.
		InvalidateMeasure();
	}

	#endregion
}
