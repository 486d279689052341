/*
 * Code-behind for the PDF compression control; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// PDFCompressUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PDFCompressUserControl : UserControl
    {
        public PDFCompressUserControl()
        {
            InitializeComponent();
        }
    }
}
