/*
 * Code-behind for the splash window, whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace PDFConverter.Views
{
    /// <summary>
    /// SplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
