/*
 * Code-behind for the split task list header; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PDFConverter.Views
{
    public partial class PdfSplitTaskListHeaderControl : UserControl
    {
        public PdfSplitTaskListHeaderControl()
        {
            InitializeComponent();
        }
    }
}
