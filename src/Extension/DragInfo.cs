/*
 * Describes a drag setup: the element that receives mouse input, the element that moves, and the
 * container that bounds it, plus whether bounding applies and an inner padding. DragInfoBinding
 * builds one from XAML by resolving the two names on the root object, for use as a value of
 * UIProps.DragInfo.
 */
using System;
using PDFConverter.Extension;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;

namespace PDFConverter.Extension;

public class DragInfo
{
    public DragInfo(FrameworkElement element, FrameworkElement dragElement, FrameworkElement dragContainerElement)
    {
        Element = element;
        DragElement = dragElement;
        DragContainerElement = dragContainerElement;
    }

    public FrameworkElement Element { get; }

    public FrameworkElement DragElement { get; }

    public FrameworkElement DragContainerElement { get; }

    public bool OutOfContainerEnabled { get; set; }

    public Thickness DragContainerPadding { get; set; }
}

public class DragInfoBinding : MarkupExtension
{
    public string DragElementName { get; set; }

    public string DragContainerElementName { get; set; }

    public bool OutOfContainerEnabled { get; set; }

    public Thickness DragContainerPadding { get; set; }

    /// <summary>
    /// Returns null, so no drag is set up, when the target is not a FrameworkElement, when the root
    /// is not one, or when DragContainerElementName finds nothing; if DragElementName finds
    /// nothing, the target itself moves instead.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var element = (serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as FrameworkElement;
        if (element == null)
        {
            return null;
        }
        var rootObject = (serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider)?.RootObject as FrameworkElement;
        if (rootObject == null)
        {
            return null;
        }
        var dragElement = rootObject.FindName(DragElementName) as FrameworkElement;
        if (dragElement == null)
        {
            dragElement = element;
        }
        var dragContainerElement = rootObject.FindName(DragContainerElementName) as FrameworkElement;
        if (dragContainerElement == null)
        {
            return null;
        }
        return new DragInfo(element, dragElement, dragContainerElement)
        {
            OutOfContainerEnabled = OutOfContainerEnabled,
            DragContainerPadding = DragContainerPadding
        };
    }
}
