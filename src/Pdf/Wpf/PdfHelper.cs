using iTextSharp.text.pdf;

namespace PDFConverter.Pdf.Wpf
{
    public static class PdfHelper
    {
        /// <summary>
        /// The page count of the file; a file with an open password throws iTextSharp's
        /// BadPasswordException, which the file lists catch.
        /// </summary>
        public static int GetNumberOfPDFPages(string path)
        {
            var reader = new PdfReader(path);
            try
            {
                return reader.NumberOfPages;
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
