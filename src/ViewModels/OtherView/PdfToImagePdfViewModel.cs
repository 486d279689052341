/*
 * Specialises the shared conversion workspace for turning PDFs into image-based PDFs. The public
 * constructor creates a binding model pointing at its preview image and wires in the shared
 * file-service and executor instances. The internal constructor takes all three as arguments, so
 * substitutes can be passed in. All commands and conversion flow come from the base class.
 */
using PDFConverter.Models.OtherView;
using PDFConverter.Services.OtherView;
using PDFConverter.Services.OtherView.Conversion;
using PDFConverter.Services.OtherView.FileManagement;

namespace PDFConverter.ViewModels.OtherView
{
    /// <summary>
    /// PDF 转图片 PDF 右侧工作区 ViewModel。
    /// </summary>
    public sealed class PdfToImagePdfViewModel : OtherConversionWorkspaceViewModelBase<PdfToImagePdfBindingModel>
    {
        private const string PreviewImageName = "PreviewPdfToImage.png";

        public PdfToImagePdfViewModel()
            : this(
                new PdfToImagePdfBindingModel(OtherConversionResourcePath.GetImagePath(PreviewImageName)),
                OtherConversionFileService<PdfToImagePdfBindingModel>.Instance,
                PdfToImagePdfConversionExecutor.Instance)
        {
        }

        /// <summary>
        /// Passes the dependencies straight to the base, which rejects any null with
        /// ArgumentNullException.
        /// </summary>
        internal PdfToImagePdfViewModel(
            PdfToImagePdfBindingModel bindingModel,
            IOtherConversionFileService<PdfToImagePdfBindingModel> fileService,
            IOtherConversionExecutor<PdfToImagePdfBindingModel> conversionExecutor)
            : base(bindingModel, fileService, conversionExecutor)
        {
        }
    }
}
