using PDFConverter.Enums;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The image extraction page: the images of each PDF go into a folder of its name, in the
    /// format chosen here.
    /// </summary>
    public class PdfImageExtractionViewModel : PdfPageViewModelBase
    {
        public PdfImageExtractionViewModel()
        {
            ShowConvertType = ConvertType.PDFImageExtraction;
        }

        protected override string EventName => "PDF_Image_Extraction";

        private string saveFileExtension = ".png";
        /// <summary>
        /// Extension of the written images, with its dot.
        /// </summary>
        public string SaveFileExtension
        {
            get => saveFileExtension;
            set => SetProperty(ref saveFileExtension, value);
        }
    }
}
