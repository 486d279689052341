/*
 * Code-behind for a conversion view; it only loads the XAML.
 */
using System.Windows.Controls;
using PDFConverter.Views.ControlViews;

namespace PDFConverter.Views.OtherView;

public partial class PdfToVectorPdfView : UserControl
{
    public PdfToVectorPdfView()
    {
        InitializeComponent();
    }
}
