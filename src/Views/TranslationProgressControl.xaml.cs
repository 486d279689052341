/*
 * Code-behind for a translation progress control; it only loads XAML.
 */
using System.Windows.Controls;

namespace PDFConverter.Views
{
    public partial class TranslationProgressControl : UserControl
    {
        public TranslationProgressControl()
        {
            InitializeComponent();
        }
    }
}
