/*
 * Code-behind for the encryption task list header; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace PDFConverter.Views
{
    public partial class PdfEncryptTaskListHeaderControl : UserControl
    {
        public PdfEncryptTaskListHeaderControl()
        {
            InitializeComponent();
        }
    }
}
