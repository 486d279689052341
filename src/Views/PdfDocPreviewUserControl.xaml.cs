/*
 * Code-behind for the PDF document preview control; it only loads its XAML layout.
 */
using PDFConverter.Helper;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfDocPreviewUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PdfDocPreviewUserControl : UserControl
    {
        public PdfDocPreviewUserControl()
        {
            InitializeComponent();
        }
        
    }
}
