/*
 * Code-behind for a VIP window whose constructor only loads its XAML layout.
 */
using PDFConverter.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// VIPMicrosoftView.xaml 的交互逻辑
    /// </summary>
    public partial class VIPMicrosoftView : Window
    {
        public VIPMicrosoftView()
        {
            InitializeComponent();
        }
    }
}
