using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Enums;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PDFConverter.Helper.PDFHelp
{
    /// <summary>
    /// 页面摘取: copies chosen pages of a PDF into a new file.
    /// </summary>
    public static class PdfExtractorUtility
    {
        /// <summary>
        /// Writes pages startPage to endPage (1-based, inclusive) into destPath. A range outside
        /// the document or with start after end writes nothing and returns false.
        /// </summary>
        public static bool ExtractPages(string sourcePath, string destPath, int startPage, int endPage)
        {
            using (var reader = new PdfReaderScope(sourcePath, null))
            {
                if (startPage < 1 || endPage < startPage || endPage > reader.Reader.NumberOfPages)
                {
                    return false;
                }
                CopyPages(reader.Reader, destPath, Enumerable.Range(startPage, endPage - startPage + 1));
                return true;
            }
        }

        /// <summary>
        /// 导出页面: writes the listed pages (1-based, in list order) into destPath; pages outside
        /// the document are left out. False when no page is left. The password opens a protected
        /// source; the convert type names the job that asks.
        /// </summary>
        public static bool ExportPages(string sourcePath, string destPath, List<int> pageIndexes, ConvertType convertType, string password = null)
        {
            using (var reader = new PdfReaderScope(sourcePath, password))
            {
                var pages = (pageIndexes ?? new List<int>()).Where(p => p >= 1 && p <= reader.Reader.NumberOfPages).ToList();
                if (pages.Count == 0)
                {
                    return false;
                }
                CopyPages(reader.Reader, destPath, pages);
                return true;
            }
        }

        /// <summary>
        /// Copies the pages, keeping each page's size and rotation.
        /// </summary>
        internal static void CopyPages(PdfReader reader, string destPath, IEnumerable<int> pages)
        {
            using (var stream = new FileStream(destPath, FileMode.Create))
            {
                var document = new Document();
                var copy = new PdfCopy(document, stream);
                document.Open();
                foreach (int page in pages)
                {
                    copy.AddPage(copy.GetImportedPage(reader, page));
                }
                document.Close();
            }
        }

        /// <summary>
        /// A PdfReader closed at the end of a using block.
        /// </summary>
        internal sealed class PdfReaderScope : System.IDisposable
        {
            public PdfReader Reader { get; }

            public PdfReaderScope(string path, string password)
            {
                Reader = string.IsNullOrEmpty(password) ? new PdfReader(path) : new PdfReader(path, Encoding.UTF8.GetBytes(password));
            }

            public void Dispose()
            {
                Reader.Close();
            }
        }
    }
}
