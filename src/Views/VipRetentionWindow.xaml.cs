/*
 * Code-behind for a window whose constructor only loads the markup-defined content.
 */
using System.Windows;

namespace PDFConverter.Views
{
    /// <summary>
    /// VipRetentionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipRetentionWindow : Window
    {
        public VipRetentionWindow()
        {
            InitializeComponent();
        }
    }
}
