using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PDFConverter.Models;

namespace PDFConverter.Views.ControlViews;

/// <summary>
/// Read-only view of a document's pages. The page converters read the document of the view made
/// last (_dataContext), so it is set before the pages bind.
/// </summary>
public partial class PdfDocPreviewControlView : UserControl
{
    internal static PdfDocumentDataModel _dataContext;

    public PdfDocPreviewControlView(PdfDocumentDataModel dataContext)
    {
        _dataContext = dataContext;
        DataContext = dataContext;
        InitializeComponent();
        pages.ItemsSource = Enumerable.Range(0, dataContext.CurrentPreviewPdfDocument.PageCount).ToList();
    }

    public UIElement Instance => this;
}
