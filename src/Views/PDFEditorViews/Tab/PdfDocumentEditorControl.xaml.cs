using System.Windows;
using System.Windows.Controls;
using Torlavex.AppBase;
using PDFConverter.ViewModels;
using PDFConverter.ViewModels.PDFDoc;

namespace PDFConverter.Views.PDFEditorViews.Tab
{
    /// <summary>
    /// The content of one editor tab: a PDF editor with its own view model, which the tab list
    /// reads from DataContext right after creating the control.
    /// </summary>
    public partial class PdfDocumentEditorControl : UserControl
    {
        public PdfDocumentEditorControl()
        {
            // Registered per use (Register, not RegisterSingle): every tab gets its own editor view model.
            var viewModel = AppManager.Current.Ioc.Resolve<PdfDocumentEditorViewModel>();
            viewModel.ConvertFloatWidget = ViewModelLocator.Instance.ConvertFloat;
            viewModel.PDFCatalogueDataContext = new PDFCatalogueDataContext();
            viewModel.PDFAnnotationContextData = new PDFAnnotationContextData();
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Hands the editor to the view model once it is in the visual tree.
        /// </summary>
        private void PdfEditor_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is PdfDocumentEditorViewModel viewModel)
            {
                viewModel.LoadedCommand.Execute(pdfEditor);
            }
        }
    }
}
