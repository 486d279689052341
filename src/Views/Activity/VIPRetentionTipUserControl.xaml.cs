/*
 * Code-behind for a user control that does nothing beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views.Activity
{
    /// <summary>
    /// VIPRetentionTipUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class VIPRetentionTipUserControl : UserControl
    {
        public VIPRetentionTipUserControl()
        {
            this.InitializeComponent();
        }
    }
}
