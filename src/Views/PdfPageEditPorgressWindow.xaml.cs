using System.Windows;

namespace PDFConverter.Views
{
    /// <summary>
    /// Progress window of a page export; its view model closes it.
    /// </summary>
    public partial class PdfPageEditPorgressWindow : Window
    {
        public PdfPageEditPorgressWindow()
        {
            InitializeComponent();
        }
    }
}
