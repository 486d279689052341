using CommunityToolkit.Mvvm.ComponentModel;
using PDFConverter.Enums;
using PDFConverter.ViewModels;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The PDF actions page (main window index 2): which action shows; each action has its own
    /// page view model in the locator.
    /// </summary>
    public class PdfActionsViewModel : ObservableObject
    {
        private ConvertType showConvertType = ConvertType.PDFMerge;
        public ConvertType ShowConvertType
        {
            get => showConvertType;
            set
            {
                if (SetProperty(ref showConvertType, value))
                {
                    OnPropertyChanged(nameof(ActionViewModel));
                    OnPropertyChanged(nameof(SelectedIndex));
                }
            }
        }

        /// <summary>
        /// The actions in the order of the page's tabs.
        /// </summary>
        public static readonly ConvertType[] Actions =
        {
            ConvertType.PDFMerge, ConvertType.PDFSplit, ConvertType.PDFPageEdit, ConvertType.PDFExportPage,
            ConvertType.PDFEncrypt, ConvertType.PDFDecrypt, ConvertType.PDFAddWatermark,
            ConvertType.PDFImageExtraction, ConvertType.PDFRotate, ConvertType.PDFCompress,
        };

        /// <summary>
        /// Tab of the shown action.
        /// </summary>
        public int SelectedIndex
        {
            get => System.Array.IndexOf(Actions, ShowConvertType);
            set
            {
                if (value >= 0 && value < Actions.Length)
                    ShowConvertType = Actions[value];
            }
        }

        /// <summary>
        /// The shown action's page; null for page export, whose page is not a task list.
        /// </summary>
        public ConvertViewModelBase ActionViewModel => GetActionViewModel(ShowConvertType);

        public ConvertViewModelBase GetActionViewModel(ConvertType convertType)
        {
            var locator = ViewModelLocator.Instance;
            switch (convertType)
            {
                case ConvertType.PDFMerge: return locator.PDFMerge;
                case ConvertType.PDFSplit: return locator.PDFSplit;
                case ConvertType.PDFPageEdit: return locator.PDFPageDelet;
                case ConvertType.PDFEncrypt: return locator.PDFEncrypt;
                case ConvertType.PDFDecrypt: return locator.PDFDecrypt;
                case ConvertType.PDFAddWatermark: return locator.PDFAddWaterMark;
                case ConvertType.PDFImageExtraction: return locator.PdfImageExtractionVM;
                case ConvertType.PDFRotate: return locator.PdfRotationVM;
                case ConvertType.PDFCompress: return locator.PDFCompressVM;
                default: return null;
            }
        }
    }
}
