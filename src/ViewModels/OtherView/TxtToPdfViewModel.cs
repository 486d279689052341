/*
 * Specialises the shared conversion workspace for TXT-to-PDF conversion. The default constructor
 * creates the binding model from its preview image path and uses the shared file-service and
 * executor instances. The internal constructor lets callers pass all three in directly. Everything
 * else, including commands and conversion, is inherited from the base class.
 */
using PDFConverter.Models.OtherView;
using PDFConverter.Services.OtherView;
using PDFConverter.Services.OtherView.Conversion;
using PDFConverter.Services.OtherView.FileManagement;

namespace PDFConverter.ViewModels.OtherView
{
    /// <summary>
    /// TXT 转 PDF 右侧工作区 ViewModel。
    /// </summary>
    public sealed class TxtToPdfViewModel : OtherConversionWorkspaceViewModelBase<TxtToPdfBindingModel>
    {
        private const string PreviewImageName = "PreviewTxtToPdf.png";

        public TxtToPdfViewModel()
            : this(
                new TxtToPdfBindingModel(OtherConversionResourcePath.GetImagePath(PreviewImageName)),
                OtherConversionFileService<TxtToPdfBindingModel>.Instance,
                TxtToPdfConversionExecutor.Instance)
        {
        }

        /// <summary>
        /// Null arguments are rejected by the base constructor with ArgumentNullException.
        /// </summary>
        internal TxtToPdfViewModel(
            TxtToPdfBindingModel bindingModel,
            IOtherConversionFileService<TxtToPdfBindingModel> fileService,
            IOtherConversionExecutor<TxtToPdfBindingModel> conversionExecutor)
            : base(bindingModel, fileService, conversionExecutor)
        {
        }
    }
}
