/*
 * Code-behind for a user control that only loads its XAML markup when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.LimitToast
{
    /// <summary>
    /// LimitToastControl.xaml 的交互逻辑
    /// </summary>
    public partial class LimitToastControl : UserControl
    {
        public LimitToastControl()
        {
            InitializeComponent();
        }

    }
}
