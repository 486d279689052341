using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Qiniu;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace PDFConverter.ViewModels
{
    /// <summary>
    /// View model of the main window: which page shows (SelectedIndex: 0 to-PDF, 1 PDF-to, 2 PDF
    /// actions, 3 editor, 4 preview, 5 AI, 7 other conversions), the free-use count, the upload
    /// managers the workers share, and the hand-over of files that arrive by the right-click menu.
    /// </summary>
    public class MainViewModel : ObservableObject
    {
        public const int ToPdfIndex = 0;
        public const int PdfToIndex = 1;
        public const int PdfActionsIndex = 2;
        public const int PdfEditIndex = 3;
        public const int PdfPreviewIndex = 4;

        private int selectedIndex;
        public int SelectedIndex
        {
            get => selectedIndex;
            set => SetProperty(ref selectedIndex, value);
        }

        private string appName;
        public string AppName
        {
            get => appName ?? ApplicationInformation.AppName;
            set => SetProperty(ref appName, value);
        }

        private bool doubaoPromotion;
        public bool DoubaoPromotion
        {
            get => doubaoPromotion;
            set => SetProperty(ref doubaoPromotion, value);
        }

        /// <summary>
        /// Upload of conversion sources.
        /// </summary>
        public QiniuManage QiniuYunManage { get; } = new QiniuManage();

        /// <summary>
        /// Upload of files whose conversion failed.
        /// </summary>
        public Qiniu_ErrorFile Qiniu_ErrorFileUpload { get; } = new Qiniu_ErrorFile();

        public TencentCosBucket TencentBucket { get; } = new TencentCosBucket();

        /// <summary>
        /// The radio buttons of the main window pass the page index.
        /// </summary>
        public RelayCommand<object> SelectPageCmd { get; }

        /// <summary>
        /// Keeps the free-use count between runs.
        /// </summary>
        public UseCountFile UseCounts { get; set; } = new UseCountFile(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFConverter", "UseCount.dat"));

        public MainViewModel()
        {
            SelectPageCmd = new RelayCommand<object>(p =>
            {
                if (p != null && int.TryParse(p.ToString(), out int index))
                    SelectedIndex = index;
            });
        }

        /// <summary>
        /// Number of finished jobs of a free user; 0 when nothing is stored yet.
        /// </summary>
        public int GetUseCount()
        {
            return UseCounts.Get();
        }

        public void SetUseCount(int count)
        {
            UseCounts.Set(count);
        }

        /// <summary>
        /// Page index that handles a conversion type; -1 when no page of the main window does.
        /// </summary>
        public static int PageIndexOf(ConvertType convertType)
        {
            switch (convertType)
            {
                case ConvertType.Word2PDF:
                case ConvertType.Excel2PDF:
                case ConvertType.PPT2PDF:
                case ConvertType.Image2PDF:
                case ConvertType.OFD2PDF:
                case ConvertType.CAD2PDF:
                case ConvertType.CAJ2PDF:
                case ConvertType.HTML2PDF:
                case ConvertType.TXT2PDF:
                    return ToPdfIndex;
                case ConvertType.PDF2Word:
                case ConvertType.PDF2Excel:
                case ConvertType.PDF2PPT:
                case ConvertType.PDF2TXT:
                case ConvertType.PDF2Image:
                case ConvertType.PDF2Html:
                case ConvertType.PDF2CAD:
                    return PdfToIndex;
                case ConvertType.PDFMerge:
                case ConvertType.PDFSplit:
                case ConvertType.PDFPageEdit:
                case ConvertType.PDFExportPage:
                case ConvertType.PDFEncrypt:
                case ConvertType.PDFDecrypt:
                case ConvertType.PDFAddWatermark:
                case ConvertType.PDFImageExtraction:
                case ConvertType.PDFRotate:
                case ConvertType.PDFCompress:
                    return PdfActionsIndex;
                case ConvertType.PDFEdit:
                    return PdfEditIndex;
                case ConvertType.PDFPreview:
                    return PdfPreviewIndex;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Opens the page named by App.ExeAction (a ConvertType name) and hands App.AssociateFiles
        /// to it; the page clears both once it has taken the files.
        /// </summary>
        public void HandleRightMenuEvent()
        {
            var files = App.AssociateFiles ?? new string[0];
            if (string.IsNullOrEmpty(App.ExeAction) || !Enum.TryParse(App.ExeAction, out ConvertType convertType))
                return;
            int index = PageIndexOf(convertType);
            if (index < 0)
                return;
            SelectedIndex = index;
            var locator = ViewModelLocator.Instance;
            switch (convertType)
            {
                case ConvertType.TXT2PDF:
                    locator.ToPDFTaskViewModel.IsTxtToPdfSelected = true;
                    locator.TxtToPdfViewModel.AddDroppedFiles(files);
                    App.ClearExeAction();
                    break;
                case ConvertType.PDFEdit:
                    foreach (var file in files.Where(File.Exists))
                        locator.PDFEditorVM.OpenFile(file);
                    App.ClearExeAction();
                    break;
                case ConvertType.PDFPreview:
                    locator.PdfDocPreviewViewModel.UACDragDropAddFile(files);
                    App.ClearExeAction();
                    break;
                case ConvertType.PDFExportPage:
                    locator.PDFAction.ShowConvertType = convertType;
                    locator.PDFPageExport.RightKeyCmd.Execute(null);
                    break;
                default:
                    if (index == ToPdfIndex)
                    {
                        locator.ToPDFTaskViewModel.IsTxtToPdfSelected = false;
                        locator.ToPDFTaskViewModel.RightKeyCmd.Execute(convertType);
                    }
                    else if (index == PdfToIndex)
                    {
                        locator.PDFToTaskViewModel.RightKeyCmd.Execute(convertType);
                    }
                    else
                    {
                        locator.PDFAction.ShowConvertType = convertType;
                        locator.PDFAction.GetActionViewModel(convertType)?.RightKeyCmd.Execute(convertType);
                    }
                    break;
            }
            (Application.Current?.MainWindow as MainWindow)?.ShowWindow();
        }
    }
}
