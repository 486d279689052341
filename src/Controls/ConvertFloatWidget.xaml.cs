/*
 * Code-behind for a floating widget whose buttons drive two named popups from the XAML. Hovering
 * over the ball opens the function popup, and clicking the ball toggles it. The pin decides
 * whether that popup stays open when focus leaves it. The menu item closes both popups and resets
 * the pin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Controls
{
    /// <summary>
    /// ConvertFloatWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertFloatWidget : UserControl
    {
        public ConvertFloatWidget()
        {
            InitializeComponent();
        }

        private void ballBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            funcPopup.IsOpen = true;
        }

        private void Pin_Checked(object sender, RoutedEventArgs e)
        {
            funcPopup.StaysOpen = true;
        }

        private void Pin_Unchecked(object sender, RoutedEventArgs e)
        {
                funcPopup.StaysOpen = false;
        }

        private void settingBtn_Click(object sender, RoutedEventArgs e)
        {
            settingPopup.IsOpen = true;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            funcPopup.IsOpen = false;
            settingPopup.IsOpen = false;
            funcPopup.StaysOpen = false;
            Pin.IsChecked = false;
        }

        private void ballBtn_Click(object sender, RoutedEventArgs e)
        {
            // Because a click comes after MouseEnter has already opened the popup, the first click
            // on the ball closes it again.
            funcPopup.IsOpen = !funcPopup.IsOpen;
        }
    }
}
