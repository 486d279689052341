using PDFConverter.ViewModel;

namespace PDFConverter.API
{
    /// <summary>
    /// The print settings of a PdfPrintAPI task (PrintPramaModel lives beside PDFPrintViewModel).
    /// </summary>
    public partial class PDFConvertArg
    {
        /// <summary>打印参数</summary>
        public PrintPramaModel printPramaModel { get; set; }
    }
}
