/*
 * Code-behind for a print header control; it only loads XAML.
 */
using System.Windows.Controls;

namespace PDFConverter.Views
{
    public partial class PrintHeaderControl : UserControl
    {
        public PrintHeaderControl()
        {
            InitializeComponent();
        }
    }
}
