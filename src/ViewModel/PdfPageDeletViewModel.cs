using PDFConverter.Enums;
using PDFConverter.Models;
using System.IO;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The delete-pages page: the pages picked for each PDF (PdfPageSelectionWindow) are left out
    /// of its copy.
    /// </summary>
    public class PdfPageDeletViewModel : SplitPdfViewModel
    {
        public PdfPageDeletViewModel()
        {
            ShowConvertType = ConvertType.PDFPageEdit;
        }

        protected override string EventName => "PDF_Delete_Page";

        protected override ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            return new PdfPageDeleteTaskModel(fileInfo.FullName, decryptFilePath, this);
        }
    }
}
