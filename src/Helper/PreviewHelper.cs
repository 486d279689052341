using PDFConverter.Models;
using PDFConverter.Pdf.Wpf.Controls;

namespace PDFConverter.Helper
{
    /// <summary>
    /// Takes what a preview of the editor's document needs: the document and the page shown.
    /// </summary>
    public static class PreviewHelper
    {
        /// <summary>
        /// No editor or no document gives null.
        /// </summary>
        public static PreviewDocument CreateDocument(PdfEditor editor)
        {
            var document = editor?.Document;
            if (document == null)
            {
                return null;
            }
            return new PreviewDocument(document, document.Pages.CurrentIndex);
        }
    }
}
