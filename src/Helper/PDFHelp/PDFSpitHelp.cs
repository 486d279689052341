using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDFConverter.Helper.PDFHelp
{
    /// <summary>
    /// PDF拆分: one file per page or per N pages, named like the other split outputs
    /// ("&lt;name&gt;_3.pdf", "&lt;name&gt;_1-5.pdf") in the save folder.
    /// </summary>
    public static class PDFSpitHelp
    {
        /// <summary>
        /// 单页拆分: "&lt;name&gt;_&lt;page&gt;.pdf" for every page.
        /// </summary>
        public static Task<bool> SplitPDFByPage(string filePath, string savePath)
        {
            return Task.Run(() =>
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                using (var reader = new PdfExtractorUtility.PdfReaderScope(filePath, null))
                {
                    for (int page = 1; page <= reader.Reader.NumberOfPages; page++)
                    {
                        PdfExtractorUtility.CopyPages(reader.Reader, Path.Combine(savePath, $"{fileName}_{page}.pdf"), new[] { page });
                    }
                    return reader.Reader.NumberOfPages > 0;
                }
            });
        }

        /// <summary>
        /// 每N页拆分: "&lt;name&gt;_&lt;a&gt;-&lt;b&gt;.pdf" for every N pages, the last file holding what is
        /// left. False when N is below 1.
        /// </summary>
        public static Task<bool> SplitPDFOneCopyPerNPages(string filePath, string savePath, int pagesPerFile)
        {
            return Task.Run(() =>
            {
                if (pagesPerFile < 1)
                {
                    return false;
                }
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                using (var reader = new PdfExtractorUtility.PdfReaderScope(filePath, null))
                {
                    int total = reader.Reader.NumberOfPages;
                    for (int start = 1; start <= total; start += pagesPerFile)
                    {
                        int end = System.Math.Min(start + pagesPerFile - 1, total);
                        PdfExtractorUtility.CopyPages(reader.Reader, Path.Combine(savePath, $"{fileName}_{start}-{end}.pdf"), Enumerable.Range(start, end - start + 1));
                    }
                    return total > 0;
                }
            });
        }
    }
}
