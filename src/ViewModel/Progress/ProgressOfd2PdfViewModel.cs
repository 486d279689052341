using PDFConverter.API;
using PDFConverter.Models.Progress;

namespace PDFConverter.ViewModel.Progress
{
    /// <summary>
    /// Opens an OFD file in the editor: converts it to PDF behind the progress window first.
    /// </summary>
    public class ProgressOfd2PdfViewModel : ProgressViewModelBase
    {
        internal override ConvertAPIBase GenerateConvertTask()
        {
            return new PDFConvertAPI(GetPDFConvertArg());
        }

        protected override string GetArgType()
        {
            return "ofd";
        }
    }
}
