using System.Windows;

namespace PDFConverter.Controls
{
    /// <summary>
    /// The IsDragMouseOver flag that CustomDragBehavior sets while the mouse or a drag is over an
    /// element; styles trigger on it.
    /// </summary>
    public static class IsDragMouseOverAttach
    {
        public static readonly DependencyProperty IsDragMouseOverProperty =
            DependencyProperty.RegisterAttached("IsDragMouseOver", typeof(bool), typeof(IsDragMouseOverAttach), new PropertyMetadata(false));

        public static bool GetIsDragMouseOver(DependencyObject element) => (bool)element.GetValue(IsDragMouseOverProperty);

        public static void SetIsDragMouseOver(DependencyObject element, bool value) => element.SetValue(IsDragMouseOverProperty, value);
    }
}
