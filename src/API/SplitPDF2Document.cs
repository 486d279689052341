using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.IO;
using System.Linq;

namespace PDFConverter.API
{
    /// <summary>
    /// PDF转文档 (A/B role "a"): cuts the selected pages out of the PDF (opened with the user's
    /// password) into a temporary PDF and sends only that through the conversion service; with no
    /// page selection, or all pages selected, the whole file goes as with PDFConvertAPI.
    /// </summary>
    internal class SplitPDF2Document : PDFConvertAPI
    {
        public SplitPDF2Document(PDFConvertArg arg) : base(arg)
        {
        }

        protected override string GetUploadFilePath()
        {
            var pages = PDFConvertArg.SelectPageModel?.PdfPageSelectIndex;
            if (pages == null || pages.Count == 0)
            {
                return PDFConvertArg.FileFullPath;
            }
            using (PdfDocument input = PdfReader.Open(PDFConvertArg.FileFullPath, PDFConvertArg.userPassword, PdfDocumentOpenMode.Import))
            {
                if (pages.Distinct().Count() >= input.PageCount)
                {
                    return PDFConvertArg.FileFullPath;
                }
                string splitPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
                using (var output = new PdfDocument())
                {
                    // Page numbers are 1-based; those past the end are skipped.
                    foreach (int page in pages.Where(p => p >= 1 && p <= input.PageCount))
                    {
                        output.AddPage(input.Pages[page - 1]);
                    }
                    output.Save(splitPath);
                }
                return splitPath;
            }
        }

        protected override void CleanUp(string uploadFilePath)
        {
            if (uploadFilePath != PDFConvertArg.FileFullPath && File.Exists(uploadFilePath))
            {
                File.Delete(uploadFilePath);
            }
        }
    }
}
