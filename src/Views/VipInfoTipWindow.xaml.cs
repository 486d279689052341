/*
 * Tip window that loads its XAML layout and closes itself when its button is clicked, with no
 * other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// VipInfoTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipInfoTipWindow : Window
    {
        public VipInfoTipWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
