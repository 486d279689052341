using PDFConverter.Enums;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The decrypt page: each PDF's password is typed into its row (the task's Password) and the
    /// worker writes a copy without it.
    /// </summary>
    public class PdfDecryptViewModel : PdfPageViewModelBase
    {
        public PdfDecryptViewModel()
        {
            ShowConvertType = ConvertType.PDFDecrypt;
        }

        protected override string EventName => "PDF_Decrypt";

        protected override bool DecryptsOnAdd => false;
    }
}
