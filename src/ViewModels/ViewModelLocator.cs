/*
 * Registers the application's view models and services in the shared IoC container from
 * AppManager.Current and exposes them as properties for views to bind to. The constructor stores
 * itself in the static Instance and then registers each type, some with RegisterSingle and others
 * with Register. If any registration throws, it sends an error report through
 * ProcessDaemonCommandClient and rethrows. The properties cache nothing: each read calls Resolve
 * again on the container, and LimitToastViewModel is the one property that bypasses the container.
 * The container field is set only in the constructor, so it must run before any property is read.
 */
using PDFConverter.Helper;
using PDFConverter.ViewModel;
using PDFConverter.ViewModel.PDFDoc;
using PDFConverter.ViewModel.PDFEditor;
using PDFConverter.ViewModel.Progress;
using PDFConverter.ViewModels.OtherView;
using PDFConverter.ViewModels.PDFDoc;
using System;
using System.Windows;

namespace PDFConverter.ViewModels
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Taken from AppManager.Current.Ioc at construction, so AppManager.Current must already
        /// exist; every property resolves through this field.
        /// </summary>
        private readonly Torlavex.AppBase.AppIoc _simpleIoc;

        /// <summary>
        /// Null until a locator is constructed; if several are constructed, the last one wins.
        /// </summary>
        public static ViewModelLocator Instance { get; private set; }

        public ViewModelLocator()
        {
            // Assigned before the registrations, so Instance points at this object even if a
            // registration later throws.
            Instance = this;
            _simpleIoc = Torlavex.AppBase.AppManager.Current.Ioc;
            try
            {
                _simpleIoc.RegisterSingle<MainViewModel>();
                _simpleIoc.RegisterSingle<OtherConversionsViewModel>();
                _simpleIoc.RegisterSingle<TxtToPdfViewModel>();
                _simpleIoc.RegisterSingle<PDFConvertTaskViewModel>();
                _simpleIoc.RegisterSingle<ToPDFTaskViewModel>();
                // SetWaterMarkViewModel uses Register, while most of its neighbours use
                // RegisterSingle; the registration call chosen here decides how the container
                // builds each type.
                _simpleIoc.Register<SetWaterMarkViewModel>();
                _simpleIoc.RegisterSingle<PdfImageExtractionViewModel>();
                _simpleIoc.RegisterSingle<MergePdfViewModel>();
                // Services such as ProductService and LinkService share this container with the
                // view models and are exposed the same way below.
                _simpleIoc.RegisterSingle<ProductService>();
                _simpleIoc.Register<LinkService>();
                _simpleIoc.RegisterSingle<SplitPdfViewModel>();
                _simpleIoc.RegisterSingle<PdfPageDeletViewModel>();
                _simpleIoc.RegisterSingle<PdfPageExportViewModel>();
                _simpleIoc.RegisterSingle<PdfAddWatermarkViewModel>();
                _simpleIoc.RegisterSingle<PdfEncryptViewModel>();
                _simpleIoc.RegisterSingle<PdfDecryptViewModel>();
                _simpleIoc.RegisterSingle<PdfActionsViewModel>();
                _simpleIoc.Register<PdfDocPageEditViewModel>();
                // The base type PDFDocPageViewModelBase is registered directly and resolved by
                // PdfDocPreviewViewModel.
                _simpleIoc.RegisterSingle<PDFDocPageViewModelBase>();
                _simpleIoc.Register<ViewModel.ControlViewModels.SaveDialogControlViewModel>();
                _simpleIoc.Register<ViewModel.ControlViewModels.PrintDialogControlViewModel>();
                _simpleIoc.Register<PasswordInputViewModel>();
                _simpleIoc.Register<LimitToastViewModel>();
                _simpleIoc.Register<ProgressOfd2PdfViewModel>();
                _simpleIoc.Register<ProgressCaj2PdfViewModel>();
                _simpleIoc.Register<WaterTripViewModel>();
                
                _simpleIoc.Register<TorlaVexWindowViewModel>();
                _simpleIoc.RegisterSingle<SafityQuestViewModel>();
                _simpleIoc.RegisterSingle<PdfRotationViewModel>();
                _simpleIoc.Register<ShowWxServerViewModel>();
                _simpleIoc.Register<ShowOneToOneServerViewModel>();
                _simpleIoc.Register<PDFPrintViewModel>();
                _simpleIoc.Register<PdfDocumentEditorViewModel>();
                _simpleIoc.RegisterSingle<PDFCompressViewModel>();
                _simpleIoc.RegisterSingle<PDFEditorViewModel>();
                _simpleIoc.RegisterSingle<HomePageViewModel>();
                _simpleIoc.Register<ViewModel.ControlViewModels.VipFreeTimeIsUsedTipViewModel>();
                // FullScreenHelper is a helper rather than a view model, yet it is registered and
                // exposed like one.
                _simpleIoc.RegisterSingle<FullScreenHelper>();
                _simpleIoc.Register<ConvertFloatWidgetViewModel>();
                _simpleIoc.RegisterSingle<MediaVipPopupViewModel>();
                // This constructor starts a countdown and a data load, so every instance the
                // container builds starts its own timer.
                _simpleIoc.Register<VipOverseasEditionViewModel>();
            }
            catch (Exception ex)
            {
                // ex.ToString() sends the full exception text, including the stack trace, with the
                // report.
                ProcessBridge.ProcessDaemonCommandClient.Instance.SendErrorReport("00000000-0000-0000-0000-000000000000",
                        new ProcessBridge.Models.ErrorReportArgs
                        {
                            AppName = "PDFConverter",
                            ErrorStr = ex.ToString(),
                        }, true);
                // A bare throw keeps the original stack and fails construction, even though
                // Instance already points at this partly registered locator.
                throw;
            }
        }
        /// <summary>
        /// Each property below resolves on every read, so bindings must re-read the property to get
        /// whatever object the container hands back.
        /// </summary>
        public MediaVipPopupViewModel MediaVipPopup => this._simpleIoc.Resolve<MediaVipPopupViewModel>();
        public VipOverseasEditionViewModel VipOverseasEdition => this._simpleIoc.Resolve<VipOverseasEditionViewModel>();
        public MainViewModel Main => _simpleIoc.Resolve<MainViewModel>();

        public OtherConversionsViewModel OtherConversions => _simpleIoc.Resolve<OtherConversionsViewModel>();
        public TxtToPdfViewModel TxtToPdfViewModel => _simpleIoc.Resolve<TxtToPdfViewModel>();

        /// <summary>
        /// The property name differs from the type: views bind to PDFToTaskViewModel and receive a
        /// PDFConvertTaskViewModel.
        /// </summary>
        public PDFConvertTaskViewModel PDFToTaskViewModel => _simpleIoc.Resolve<PDFConvertTaskViewModel>();

        public ToPDFTaskViewModel ToPDFTaskViewModel => _simpleIoc.Resolve<ToPDFTaskViewModel>();

        public SetWaterMarkViewModel SetWaterMark => _simpleIoc.Resolve<SetWaterMarkViewModel>();
        public PdfImageExtractionViewModel PdfImageExtractionVM => _simpleIoc.Resolve<PdfImageExtractionViewModel>();

        /// <summary>
        /// Here too the binding names (PDFMerge, ConvertFloat, FullScreen) differ from the type
        /// names, and views must use the property names.
        /// </summary>
        public MergePdfViewModel PDFMerge => _simpleIoc.Resolve<MergePdfViewModel>();

        public ConvertFloatWidgetViewModel ConvertFloat => _simpleIoc.Resolve<ConvertFloatWidgetViewModel>();
        public FullScreenHelper FullScreen => _simpleIoc.Resolve<FullScreenHelper>();

        public PDFPrintViewModel PDFNewPrintViewModel => _simpleIoc.Resolve<PDFPrintViewModel>();

        public ShowWxServerViewModel WxServerViewModel => _simpleIoc.Resolve<ShowWxServerViewModel>();

        public ShowOneToOneServerViewModel OneToOneServerViewModel => _simpleIoc.Resolve<ShowOneToOneServerViewModel>();

        public SafityQuestViewModel SafityViewModel => _simpleIoc.Resolve<SafityQuestViewModel>();
        public TorlaVexWindowViewModel TorlaVexViewModel => _simpleIoc.Resolve<TorlaVexWindowViewModel>();

        public WaterTripViewModel WaterTrip => _simpleIoc.Resolve<WaterTripViewModel>();

        public PdfAddWatermarkViewModel PDFAddWaterMark => _simpleIoc.Resolve<PdfAddWatermarkViewModel>();
        public PdfEncryptViewModel PDFEncrypt => _simpleIoc.Resolve<PdfEncryptViewModel>();

        public PdfDecryptViewModel PDFDecrypt => _simpleIoc.Resolve<PdfDecryptViewModel>();

        public PdfActionsViewModel PDFAction => _simpleIoc.Resolve<PdfActionsViewModel>();

        public SplitPdfViewModel PDFSplit => _simpleIoc.Resolve<SplitPdfViewModel>();
        public PdfPageDeletViewModel PDFPageDelet => _simpleIoc.Resolve<PdfPageDeletViewModel>();
        public PdfPageExportViewModel PDFPageExport => _simpleIoc.Resolve<PdfPageExportViewModel>();

        public PasswordInputViewModel PasswordInput => _simpleIoc.Resolve<PasswordInputViewModel>();
        /// <summary>
        /// PdfDocumentsPageViewModel resolves PdfDocPageEditViewModel, and PdfDocPreviewViewModel
        /// resolves the registered base type.
        /// </summary>
        public PdfDocPageEditViewModel PdfDocumentsPageViewModel => _simpleIoc.Resolve<PdfDocPageEditViewModel>();
        public PDFDocPageViewModelBase PdfDocPreviewViewModel => _simpleIoc.Resolve<PDFDocPageViewModelBase>();

        /// <summary>
        /// The dialog view models are reached through the namespace-qualified
        /// ViewModel.ControlViewModels types.
        /// </summary>
        public ViewModel.ControlViewModels.SaveDialogControlViewModel SaveDia => _simpleIoc.Resolve<ViewModel.ControlViewModels.SaveDialogControlViewModel>();
        public ViewModel.ControlViewModels.PrintDialogControlViewModel PrintDia => _simpleIoc.Resolve<ViewModel.ControlViewModels.PrintDialogControlViewModel>();
        public ViewModel.ControlViewModels.VipFreeTimeIsUsedTipViewModel VipFreeTimeIsUsedTip => _simpleIoc.Resolve<ViewModel.ControlViewModels.VipFreeTimeIsUsedTipViewModel>();

        public SettingService SettingService => _simpleIoc.Resolve<SettingService>();
        public ProductService ProductService => _simpleIoc.Resolve<ProductService>();

        public LinkService LinkService => _simpleIoc.Resolve<LinkService>();
        /// <summary>
        /// ProgressVM serves the OFD conversion progress view model and ProgressCajVM the CAJ one.
        /// </summary>
        public ProgressOfd2PdfViewModel ProgressVM => _simpleIoc.Resolve<ProgressOfd2PdfViewModel>();

        public ProgressCaj2PdfViewModel ProgressCajVM => _simpleIoc.Resolve<ProgressCaj2PdfViewModel>();

        /// <summary>
        /// Built with new on every read instead of through the container, even though
        /// LimitToastViewModel is registered above.
        /// </summary>
        public LimitToastViewModel LimitToastViewModel => new LimitToastViewModel();

        public PdfRotationViewModel PdfRotationVM => _simpleIoc.Resolve<PdfRotationViewModel>();

        public PDFCompressViewModel PDFCompressVM => _simpleIoc.Resolve<PDFCompressViewModel>();

        public PDFEditorViewModel PDFEditorVM => _simpleIoc.Resolve<PDFEditorViewModel>();

        /// <summary>
        /// HomePageViewModel is registered with RegisterSingle like the other main page view
        /// models.
        /// </summary>
        public HomePageViewModel HomePageVM => _simpleIoc.Resolve<HomePageViewModel>();
    }
}
