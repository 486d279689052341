/*
 * Empty control whose static constructor makes WPF look up its default style under this type's own
 * key.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Controls
{
    public class CustomControl1 : Control
    {
        static CustomControl1()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomControl1), new FrameworkPropertyMetadata(typeof(CustomControl1)));
        }
    }
}
