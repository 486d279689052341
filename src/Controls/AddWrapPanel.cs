/*
 * A wrap panel that shows one extra control, set through AddControl, at the front of its children.
 * Coercion registers the new value as a logical child, then the change callback drops the old
 * value from the logical tree and inserts the new one at index 0 of Children.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Controls
{
    public class AddWrapPanel : WrapPanel
    {
        static AddWrapPanel()
        {
            AddControlProperty = DependencyProperty.Register(nameof(AddControl), typeof(Control),
                typeof(AddWrapPanel), new PropertyMetadata(null, AddControlChanged,AddControlCoerce));
        }

        public Control AddControl
        {
            get => (Control) GetValue(AddControlProperty);
            set => SetValue(AddControlProperty, value);
        }

        private static object AddControlCoerce(DependencyObject d, object baseValue)
        {
            if (d is AddWrapPanel addWrapPanel)
            {
                addWrapPanel.AddLogicalChild(baseValue);
            }

            return baseValue;
        }

        private static void AddControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AddWrapPanel addWrapPanel)
            {
                // Coercion has already run for the new value, so it is a logical child by the time
                // this callback runs.
                addWrapPanel.RemoveLogicalChild(e.OldValue);
                addWrapPanel.Children.Insert(0, e.NewValue as Control);
            }
        }


        public static readonly DependencyProperty AddControlProperty;
    }
}
