/*
 * Code-behind for the PDF decryption control; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfDecryptUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PdfDecryptUserControl : UserControl
    {
        public PdfDecryptUserControl()
        {
            InitializeComponent();
        }

    }
}
