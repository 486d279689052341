using PDFConverter.Enums;
using PDFConverter.ViewModels;

namespace PDFConverter.Models
{
    /// <summary>
    /// A PDF in the merge list; its SelectPageModel says which pages go into the merged file.
    /// </summary>
    public class PdfMergeTaskModel : PdfActionTaskModel
    {
        public PdfMergeTaskModel(string sourcePath, string decryptFilePath)
            : base(sourcePath, decryptFilePath, ConvertType.PDFMerge, ViewModelLocator.Instance?.PDFMerge)
        {
        }
    }
}
