using PDFConverter.ViewModels;
using System.IO;

namespace PDFConverter.Models
{
    /// <summary>
    /// A Word, Excel, PPT, image, OFD, CAD, CAJ or HTML file of the to-PDF page; the result is a PDF
    /// of the same name beside the source or in the page's chosen folder.
    /// </summary>
    public class ToPDFConvertTaskModel : ConvertTaskModel
    {
        public ToPDFConvertTaskModel(string sourcePath) : base(sourcePath)
        {
            APIUrl = "http://doc2pdf.market.alicloudapi.com/v1/convert";
            DecryptFilePath = sourcePath;
            // The page count of a source that is not a PDF is not known before conversion; -1 lets
            // any page range pass DataValidationHelp.ToPDFSelectRangeValidation.
            TotalPage = -1;
        }

        protected override string GetSavePath()
        {
            string savePath = Path.GetDirectoryName(SourcePath);
            var viewModel = ViewModelLocator.Instance.ToPDFTaskViewModel;
            if (!viewModel.IsOutputOriginalPath)
            {
                savePath = viewModel.OutputCustomPath;
            }
            return savePath;
        }

        protected override string GetSaveExtension()
        {
            return "pdf";
        }

        protected override string GetArgType()
        {
            return Path.GetExtension(SourcePath).TrimStart('.').ToLower();
        }
    }
}
