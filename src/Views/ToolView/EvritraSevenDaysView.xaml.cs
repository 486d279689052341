/*
 * Code-behind for a user control that loads its markup and shows itself.
 */
using System.Windows.Controls;

namespace PDFConverter.Views.ToolView;

/// <summary>
/// EvritraSevenDaysView.xaml 的交互逻辑
/// </summary>
public partial class EvritraSevenDaysView : UserControl
{
    public EvritraSevenDaysView()
    {
        InitializeComponent();
        // Set after InitializeComponent, so it overrides any Visibility given in the markup.
        Visibility = System.Windows.Visibility.Visible;
    }
}
