/*
 * Attaches to a UI element and mirrors both drag-over and ordinary mouse hover onto the
 * IsDragMouseOver attached property from IsDragMouseOverAttach. This lets a template style both
 * cases with one trigger. OnAttached wires the four handlers: the enter events write true and the
 * leave events write false.
 */
using System.Windows;
using HandyControl.Interactivity;

namespace PDFConverter.Controls
{
    /// <summary>
    /// 拖曳经过或鼠标悬停时设置 IsDragMouseOver 附加属性
    /// </summary>
    public class CustomDragBehavior : Behavior<UIElement>
    {
        private bool isDragging;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            this.AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            this.AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
            this.AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
        }

        private void AssociatedObject_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Each handler writes a local value on the element itself, which takes precedence over
            // any style setter for this property.
            this.AssociatedObject.SetValue(IsDragMouseOverAttach.IsDragMouseOverProperty, false);
        }

        private void AssociatedObject_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.AssociatedObject.SetValue(IsDragMouseOverAttach.IsDragMouseOverProperty, true);
        }

        void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            this.AssociatedObject.SetValue(IsDragMouseOverAttach.IsDragMouseOverProperty, false);
        }

        void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            this.AssociatedObject.SetValue(IsDragMouseOverAttach.IsDragMouseOverProperty, true);
        }
    }
}
