/*
 * Specialises the shared conversion workspace for turning PDFs into vector PDFs. The parameterless
 * constructor builds the binding model with its preview image path and uses the shared
 * file-service and executor instances. The internal constructor accepts them directly so that
 * other implementations can be supplied. Commands and conversion handling are inherited unchanged
 * from the base class.
 */
using PDFConverter.Models.OtherView;
using PDFConverter.Services.OtherView;
using PDFConverter.Services.OtherView.Conversion;
using PDFConverter.Services.OtherView.FileManagement;

namespace PDFConverter.ViewModels.OtherView
{
    /// <summary>
    /// PDF 转矢量 PDF 右侧工作区 ViewModel。
    /// </summary>
    public sealed class PdfToVectorPdfViewModel : OtherConversionWorkspaceViewModelBase<PdfToVectorPdfBindingModel>
    {
        private const string PreviewImageName = "PreviewPdfToVector.png";

        public PdfToVectorPdfViewModel()
            : this(
                new PdfToVectorPdfBindingModel(OtherConversionResourcePath.GetImagePath(PreviewImageName)),
                OtherConversionFileService<PdfToVectorPdfBindingModel>.Instance,
                PdfToVectorPdfConversionExecutor.Instance)
        {
        }

        /// <summary>
        /// The base constructor subscribes to the binding model's change events and throws if any
        /// argument is null.
        /// </summary>
        internal PdfToVectorPdfViewModel(
            PdfToVectorPdfBindingModel bindingModel,
            IOtherConversionFileService<PdfToVectorPdfBindingModel> fileService,
            IOtherConversionExecutor<PdfToVectorPdfBindingModel> conversionExecutor)
            : base(bindingModel, fileService, conversionExecutor)
        {
        }
    }
}
