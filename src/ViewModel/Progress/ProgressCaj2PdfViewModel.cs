using PDFConverter.API;
using PDFConverter.Models.Progress;

namespace PDFConverter.ViewModel.Progress
{
    /// <summary>
    /// Opens a CAJ file in the editor: converts it to PDF behind the progress window first.
    /// </summary>
    public class ProgressCaj2PdfViewModel : ProgressViewModelBase
    {
        internal override ConvertAPIBase GenerateConvertTask()
        {
            return new Caj2PDFAPI(GetPDFConvertArgByCaj());
        }

        protected override string GetArgType()
        {
            return "caj";
        }
    }
}
