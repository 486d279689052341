/*
 * Specialises the shared conversion workspace for OFD-to-image conversion. The parameterless
 * constructor builds the binding model with its preview image path and plugs in the shared
 * file-service and executor instances. The internal constructor accepts all three directly, so
 * other implementations can be supplied. All commands and conversion flow come from the base
 * class.
 */
using PDFConverter.Models.OtherView;
using PDFConverter.Services.OtherView;
using PDFConverter.Services.OtherView.Conversion;
using PDFConverter.Services.OtherView.FileManagement;

namespace PDFConverter.ViewModels.OtherView
{
    /// <summary>
    /// OFD 转图片右侧工作区 ViewModel。
    /// </summary>
    public sealed class OfdToImageViewModel : OtherConversionWorkspaceViewModelBase<OfdToImageBindingModel>
    {
        /// <summary>
        /// File name resolved through OtherConversionResourcePath into the preview image shown by
        /// the binding model.
        /// </summary>
        private const string PreviewImageName = "PreviewOfdToPdf.png";

        public OfdToImageViewModel()
            : this(
                new OfdToImageBindingModel(OtherConversionResourcePath.GetImagePath(PreviewImageName)),
                OtherConversionFileService<OfdToImageBindingModel>.Instance,
                OfdToImageConversionExecutor.Instance)
        {
        }

        internal OfdToImageViewModel(
            OfdToImageBindingModel bindingModel,
            IOtherConversionFileService<OfdToImageBindingModel> fileService,
            IOtherConversionExecutor<OfdToImageBindingModel> conversionExecutor)
            : base(bindingModel, fileService, conversionExecutor)
        {
        }
    }
}
