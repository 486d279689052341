using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PDFConverter.Models;

namespace PDFConverter.Views.ControlViews;

/// <summary>
/// View of a document being edited. The page converters read the document of the view made
/// last (_dataContext), so it is set before the pages bind.
/// </summary>
public partial class PdfDocumentControlView : UserControl
{
    internal static PdfDocumentDataModel _dataContext;

    public PdfDocumentControlView(PdfDocumentDataModel dataContext)
    {
        _dataContext = dataContext;
        DataContext = dataContext;
        InitializeComponent();
        pages.ItemsSource = Enumerable.Range(0, dataContext.CurrentPreviewPdfDocument.PageCount).ToList();
    }

    public UIElement Instance => this;
}
