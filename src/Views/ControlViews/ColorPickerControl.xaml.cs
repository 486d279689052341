/*
 * Code-behind for a colour picker control that only loads its XAML.
 */
namespace PDFConverter.Views.ControlViews;

public partial class ColorPickerControl
{
    public ColorPickerControl()
    {
        InitializeComponent();
    }
}
