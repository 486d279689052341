/*
 * Attached properties for WPF elements. Most only store values for styles and templates to read,
 * with defaults such as 24 for image sizes and a corner radius of 4. DragInfo wires mouse handlers
 * that move a DragElement through a TranslateTransform and clamp it inside its container unless
 * OutOfContainerEnabled is set. The drag state is static, so only one drag is active at a time
 * across the whole app. ScrollToBottom scrolls the first ScrollViewer found below the element
 * whenever its value changes.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PDFConverter.Extension;
using PDFConverter.Helper;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PDFConverter.Extension;

public static class UIProps
{
    /// <summary>
    /// Plain stored Uri with a null default; like the other non-drag properties here except
    /// ScrollToBottom, no change callback reacts to it.
    /// </summary>
    public static readonly DependencyProperty SourceProperty =
        DependencyProperty.RegisterAttached(
            "Source",
            typeof(Uri),
            typeof(UIProps),
            new PropertyMetadata(null)
        );

    public static Uri GetSource(DependencyObject obj)
    {
        return (Uri)obj.GetValue(SourceProperty);
    }

    public static void SetSource(DependencyObject obj, Uri value)
    {
        obj.SetValue(SourceProperty, value);
    }

    public static readonly DependencyProperty SourceCheckedProperty =
        DependencyProperty.RegisterAttached(
            "SourceChecked",
            typeof(Uri),
            typeof(UIProps),
            new PropertyMetadata(null)
        );

    public static Uri GetSourceChecked(DependencyObject obj)
    {
        return (Uri)obj.GetValue(SourceCheckedProperty);
    }

    public static void SetSourceChecked(DependencyObject obj, Uri value)
    {
        obj.SetValue(SourceCheckedProperty, value);
    }


    /// <summary>
    /// Image height and width both default to 24.0 when unset.
    /// </summary>
    public static readonly DependencyProperty ImageHeightProperty =
        DependencyProperty.RegisterAttached(
            "ImageHeight",
            typeof(double),
            typeof(UIProps),
            new PropertyMetadata(24.0)
        );

    public static double GetImageHeight(DependencyObject obj)
    {
        return (double)obj.GetValue(ImageHeightProperty);
    }

    public static void SetImageHeight(DependencyObject obj, double value)
    {
        obj.SetValue(ImageHeightProperty, value);
    }

    public static readonly DependencyProperty ImageWidthProperty =
        DependencyProperty.RegisterAttached(
            "ImageWidth",
            typeof(double),
            typeof(UIProps),
            new PropertyMetadata(24.0)
        );

    public static double GetImageWidth(DependencyObject obj)
    {
        return (double)obj.GetValue(ImageWidthProperty);
    }

    public static void SetImageWidth(DependencyObject obj, double value)
    {
        obj.SetValue(ImageWidthProperty, value);
    }



    /// <summary>
    /// Corner radius defaults to 4 on every side.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.RegisterAttached(
            "CornerRadius",
            typeof(CornerRadius),
            typeof(UIProps),
            new PropertyMetadata(new CornerRadius(4))
        );

    public static CornerRadius GetCornerRadius(DependencyObject obj)
    {
        return (CornerRadius)obj.GetValue(CornerRadiusProperty);
    }

    public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
    {
        obj.SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// MidText and EndText default to empty strings rather than null, so templates bound to them
    /// get empty text when unset.
    /// </summary>
    public static readonly DependencyProperty MidTextProperty =
        DependencyProperty.RegisterAttached(
            "MidText",
            typeof(string),
            typeof(UIProps),
            new PropertyMetadata(string.Empty)
        );

    public static string GetMidText(DependencyObject obj)
    {
        return (string)obj.GetValue(MidTextProperty);
    }

    public static void SetMidText(DependencyObject obj, string value)
    {
        obj.SetValue(MidTextProperty, value);
    }

    public static readonly DependencyProperty EndTextProperty =
        DependencyProperty.RegisterAttached(
            "EndText",
            typeof(string),
            typeof(UIProps),
            new PropertyMetadata(string.Empty)
        );

    public static string GetEndText(DependencyObject obj)
    {
        return (string)obj.GetValue(EndTextProperty);
    }

    public static void SetEndText(DependencyObject obj, string value)
    {
        obj.SetValue(EndTextProperty, value);
    }

    /// <summary>
    /// Shared drag state: the active DragInfo between mouse down and mouse up, and the last pointer
    /// position in container coordinates, which each move replaces so that offsets are incremental.
    /// </summary>
    private static DragInfo currentDragInfo;
    private static Point startMousePoint;
    private static readonly Point emptyPoint = new Point();
    /// <summary>
    /// Maps each element carrying DragInfo to its info, so the mouse and size handlers, which get
    /// only the sender, can find the matching entry.
    /// </summary>
    private static readonly Dictionary<FrameworkElement, DragInfo> dragInfoCollection = new Dictionary<FrameworkElement, DragInfo>();
    /// <summary>
    /// Screen DPI divided by 96, refreshed on each mouse down; 1 means 96 DPI.
    /// </summary>
    private static double dpiXScale = 1;
    private static double dpiYScale = 1;

    /// <summary>
    /// The change callback first detaches the handlers from d, so reassigning never doubles
    /// subscriptions; it then unhooks the old info and drops its entry, and then hooks the new one.
    /// A fresh TranslateTransform replaces any RenderTransform on DragElement, which resets its
    /// offset to zero. The dictionary key is d, which matches info.Element when DragInfoBinding
    /// built the info.
    /// </summary>
    public static readonly DependencyProperty DragInfoProperty = DependencyProperty.RegisterAttached("DragInfo", typeof(DragInfo), typeof(UIProps), new PropertyMetadata(null, (d, e) =>
    {
        var element = (FrameworkElement)d;
        element.PreviewMouseDown -= ButtonElement_PreviewMouseDown;
        element.PreviewMouseUp -= ButtonElement_PreviewMouseUp;
        element.PreviewMouseMove -= ButtonElement_PreviewMouseMove;
        if (e.OldValue != null)
        {
            var info = e.OldValue as DragInfo;
            if (info != null)
            {
                info.Element.PreviewMouseDown -= ButtonElement_PreviewMouseDown;
                info.Element.PreviewMouseUp -= ButtonElement_PreviewMouseUp;
                info.Element.PreviewMouseMove -= ButtonElement_PreviewMouseMove;
                info.DragElement.SizeChanged -= DragElement_SizeChanged;
                info.DragElement.IsVisibleChanged -= DragElement_IsVisibleChanged;
                info.DragElement.RenderTransform = null;
                info.DragContainerElement.SizeChanged -= DragContainerElement_SizeChanged;
                dragInfoCollection.Remove(info.Element);
            }
        }
        if (e.NewValue != null)
        {
            var info = e.NewValue as DragInfo;
            if (info != null)
            {
                info.Element.PreviewMouseDown += ButtonElement_PreviewMouseDown;
                info.Element.PreviewMouseUp += ButtonElement_PreviewMouseUp;
                info.Element.PreviewMouseMove += ButtonElement_PreviewMouseMove;
                info.DragElement.SizeChanged += DragElement_SizeChanged;
                info.DragElement.IsVisibleChanged += DragElement_IsVisibleChanged;
                info.DragElement.RenderTransform = new TranslateTransform();
                info.DragContainerElement.SizeChanged += DragContainerElement_SizeChanged;
                dragInfoCollection[element] = info;
            }
        }
    }));

    public static DragInfo GetDragInfo(FrameworkElement obj)
    {
        return (DragInfo)obj.GetValue(DragInfoProperty);
    }

    public static void SetDragInfo(FrameworkElement obj, DragInfo value)
    {
        obj.SetValue(DragInfoProperty, value);
    }

    /// <summary>
    /// Adds the pointer's movement since the last event to the transform; for example, a start of
    /// 50,40 and a current point of 58,37 give offsets 8 and -3. Events arrive only while the
    /// pointer is over Element, since no mouse capture is taken here.
    /// </summary>
    private static void ButtonElement_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (currentDragInfo == null)
        {
            return;
        }
        var currentMousePoint = e.GetPosition(currentDragInfo.DragContainerElement);
        var offsetX = currentMousePoint.X - startMousePoint.X;
        var offsetY = currentMousePoint.Y - startMousePoint.Y;
        MoveElement(currentDragInfo, offsetX, offsetY);
        startMousePoint = currentMousePoint;
    }

    /// <summary>
    /// Ends the drag for whatever element was active, so later moves return early.
    /// </summary>
    private static void ButtonElement_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        currentDragInfo = null;
    }

    /// <summary>
    /// Starts a drag only for elements registered in the dictionary, so senders without DragInfo
    /// are ignored. The DPI scale is recomputed here; for example, 144 DPI gives 1.5.
    /// </summary>
    private static void ButtonElement_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        var frameworkElement = sender as FrameworkElement;
        if (dragInfoCollection.ContainsKey(frameworkElement))
        {
            var dpi = GetDpiHelper.GetCurrentDpi();
            var dpiValue = 96f;
            dpiXScale = dpi.HorizontalDpi / dpiValue;
            dpiYScale = dpi.VerticalDpi / dpiValue;

            currentDragInfo = dragInfoCollection[frameworkElement];
            startMousePoint = e.GetPosition(currentDragInfo.DragContainerElement);
        }
    }

    /// <summary>
    /// When DragElement becomes visible, re-clamps it with a zero offset; FirstOrDefault yields a
    /// pair with a null Value when no entry matches, hence the null check.
    /// </summary>
    private static void DragElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is bool enabled && enabled == true)
        {
            var item = dragInfoCollection.FirstOrDefault(p => p.Value.DragElement == (FrameworkElement)sender);
            var value = item.Value;
            if (value != null && !value.OutOfContainerEnabled)
            {
                MoveElement(value, 0, 0);
            }
        }
    }

    /// <summary>
    /// Re-clamps after the moving element resizes, so that a grown element is pulled back inside
    /// the padded container bounds.
    /// </summary>
    private static void DragElement_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        var item = dragInfoCollection.FirstOrDefault(p => p.Value.DragElement == (FrameworkElement)sender);
        var value = item.Value;
        if (value != null && !value.OutOfContainerEnabled)
        {
            MoveElement(value, 0, 0);
        }
    }

    /// <summary>
    /// One container may bound several drag elements, so every entry that uses the sender as its
    /// container is re-clamped.
    /// </summary>
    private static void DragContainerElement_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        foreach (var item in dragInfoCollection.Where(p => p.Value.DragContainerElement == (FrameworkElement)sender))
        {
            if (!item.Value.OutOfContainerEnabled)
            {
                MoveElement(item.Value, 0, 0);
            }
        }
    }

    /// <summary>
    /// Clamps an offset and then applies it. With bounding on, left and top are the element's
    /// current screen position relative to the container plus the requested offset. rightMargin and
    /// bottomMargin are the container size minus the element size, times the DPI scale and rounded.
    /// Any overshoot past a padded edge is subtracted from the offset. Example: relative X 440,
    /// offsetX 20, container 400, element 100 and scale 1.5 give left 460 and rightMargin 450, so
    /// with no padding offsetX drops to 10.
    /// </summary>
    private static void MoveElement(DragInfo dragInfo, double offsetX, double offsetY)
    {
        if (!dragInfo.OutOfContainerEnabled)
        {
            var dragElement = dragInfo.DragElement;
            var dragContainerElement = dragInfo.DragContainerElement;
            var dragElementPoint = dragElement.PointToScreen(emptyPoint);
            var dragContainerElementPoint = dragContainerElement.PointToScreen(emptyPoint);
            var left = dragElementPoint.X - dragContainerElementPoint.X + offsetX;
            var top = dragElementPoint.Y - dragContainerElementPoint.Y + offsetY;
            var rightMargin = Math.Round((dragContainerElement.ActualWidth - dragElement.ActualWidth) * dpiXScale, 0);
            var bottomMargin = Math.Round((dragContainerElement.ActualHeight - dragElement.ActualHeight) * dpiYScale, 0);
            if (left < dragInfo.DragContainerPadding.Left)
            {
                offsetX -= left - dragInfo.DragContainerPadding.Left;
            }
            if (top < dragInfo.DragContainerPadding.Top)
            {
                offsetY -= top - dragInfo.DragContainerPadding.Top;
            }
            if (left > rightMargin - dragInfo.DragContainerPadding.Right)
            {
                offsetX -= left - rightMargin + dragInfo.DragContainerPadding.Right;
            }
            if (top > bottomMargin - dragInfo.DragContainerPadding.Bottom)
            {
                offsetY -= top - bottomMargin + dragInfo.DragContainerPadding.Bottom;
            }
        }
        // A zero result leaves the transform untouched; the cast relies on the TranslateTransform
        // installed by the DragInfo callback.
        if (offsetX != 0 || offsetY != 0)
        {
            var translateTransform = dragInfo.DragElement.RenderTransform as TranslateTransform;
            translateTransform.X += offsetX;
            translateTransform.Y += offsetY;
        }
    }

    public static readonly DependencyProperty ImageSourceProperty =
    DependencyProperty.RegisterAttached(
            "ImageSource",
            typeof(object),
            typeof(UIProps),
            new PropertyMetadata(null)
        );

    public static object GetImageSource(DependencyObject obj)
    {
        return obj.GetValue(ImageSourceProperty);
    }

    public static void SetImageSource(DependencyObject obj, object value)
    {
        obj.SetValue(ImageSourceProperty, value);
    }

    /// <summary>
    /// Registered as FileName but read and written through GetName and SetName; the default is an
    /// empty string.
    /// </summary>
    public static readonly DependencyProperty NameProperty =
    DependencyProperty.RegisterAttached(
            "FileName",
            typeof(string),
            typeof(UIProps),
            new PropertyMetadata("")
        );

    public static string GetName(DependencyObject obj)
    {
        return (string)obj.GetValue(NameProperty);
    }

    public static void SetName(DependencyObject obj, string value)
    {
        obj.SetValue(NameProperty, value);
    }

    public static readonly DependencyProperty DescProperty =
   DependencyProperty.RegisterAttached(
           "Desc",
           typeof(string),
           typeof(UIProps),
           new PropertyMetadata("")
       );

    public static string GetDesc(DependencyObject obj)
    {
        return (string)obj.GetValue(DescProperty);
    }

    public static void SetDesc(DependencyObject obj, string value)
    {
        obj.SetValue(DescProperty, value);
    }

    public static readonly DependencyProperty ScrollToBottomProperty = DependencyProperty.RegisterAttached("ScrollToBottom", typeof(bool), typeof(UIProps), new PropertyMetadata(false, OnScrollToBottomChanged));

    public static bool GetScrollToBottom(DependencyObject obj)
    {
        return (bool)obj.GetValue(ScrollToBottomProperty);
    }

    public static void SetScrollToBottom(DependencyObject obj, bool value)
    {
        obj.SetValue(ScrollToBottomProperty, value);
    }

    /// <summary>
    /// Runs on every change, including a change back to false, and only then; if the visual tree
    /// below d is not built yet, no ScrollViewer is found and nothing scrolls.
    /// </summary>
    private static void OnScrollToBottomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var scrollViewer = GetChildOfType<ScrollViewer>(d);
        scrollViewer?.ScrollToBottom();
    }

    /// <summary>
    /// Depth-first search of visual descendants only, never depObj itself: each child is tested,
    /// then its whole subtree, before the next sibling, so the first match in that order wins. Null
    /// input returns null.
    /// </summary>
    public static T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
    {
        if (depObj == null)
            return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

            T result = (child as T) ?? GetChildOfType<T>(child);
            if (result != null)
                return result;
        }
        return null;
    }
}
