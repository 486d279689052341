using PDFConverter.Pdf.Net;

namespace PDFConverter.Models
{
    /// <summary>
    /// A document handed to a preview, with the page to start on.
    /// </summary>
    public class PreviewDocument
    {
        public PreviewDocument(PdfDocument document, int pageIndex)
        {
            Document = document;
            PageIndex = pageIndex;
        }

        public PdfDocument Document { get; }

        public int PageIndex { get; }
    }
}
