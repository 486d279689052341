/*
 * Runs the screen that converts Word, Excel, PowerPoint, image, OFD, CAD, CAJ and HTML files to
 * PDF. It keeps one task list per source format and gives the inherited conversion code the list
 * that matches ShowConvertType, through CurrentList. Files come in through the file dialog, drag
 * and drop, UAC drag or the shell context menu, and each one goes to the inherited
 * GenerateNewTask. The overrides CreateTaskModel and AddGeneratedTask pick the format by extension
 * and file the task into its own list, skipping duplicates. Starting a conversion fixes page
 * ranges, may ask for a custom watermark, and sends non-VIP users through a limit toast. After
 * each task, ConvertTaskSucceed trims, watermarks and encrypts the output in place; merged images
 * are instead built into one PDF in AllConvertTaskCompleted.
 */
using CommonLibrary.Log;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using Torlavex.AppBase;
using Torlavex.Models;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Interfaces;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using PDFConverter.Services;
using PDFConverter.Tool.Utils;
using PDFConverter.Utils;
using PDFConverter.ViewModel;
using PDFConverter.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace PDFConverter.ViewModels
{
    /// <summary>
    /// Extends ConvertViewModelBase with PDF-specific steps and implements IUACDrag, so files can
    /// also arrive through UACDragDropAddFile. The base class sees only one of the eight per-format
    /// collections at a time, the one CurrentList picks from ShowConvertType.
    /// </summary>
    public class ToPDFTaskViewModel 
        : ConvertViewModelBase, IUACDrag
    {
        /// <summary>
        /// Opens the image rotation dialog through TaskSetting. Its results are written back to
        /// Img2PdfList, so it expects the image tab to be current.
        /// </summary>
        public RelayCommand TaskSettingCmd { get; set; }
        /// <summary>
        /// Reorders an item inside CurrentList. The new index must be a valid insert position, so
        /// MoveUp needs an item that is not first and MoveDown one that is not last.
        /// </summary>
        public RelayCommand<ConvertTaskModel> MoveUpCommand { get; private set; }
        public RelayCommand<ConvertTaskModel> MoveDownCommand { get; private set; }
        public RelayCommand<string> ToPdfCopyErrorCmd { get; set; }
        /// <summary>
        /// Runs Loaded, which sets WaterMarkType again from the current VIP state and makes
        /// AddFileCmd query its can-execute state again.
        /// </summary>
        public RelayCommand LoadedCommand { get; set; }

        /// <summary>
        /// Selection flag for the view. Unlike the option properties below, changing it does not
        /// call ReprepareCompletedTask.
        /// </summary>
        private bool _isTxtToPdfSelected;
        public bool IsTxtToPdfSelected
        {
            get => _isTxtToPdfSelected;
            set => SetProperty(ref _isTxtToPdfSelected, value);
        }

        /// <summary>
        /// One list per source format. AddGeneratedTask files a task by the task's own ConvertType,
        /// so a Word file dropped while the Excel tab is showing still lands in Word2PdfList.
        /// </summary>
        public ObservableCollection<ConvertTaskModel> Word2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Excel2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Ppt2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Img2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Ofd2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> CAD2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> CAJ2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> HTML2PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        /// <summary>
        /// Maps ShowConvertType to its list; for example Image2PDF gives Img2PdfList. Any other
        /// convert type gives null. CanAddFileMethod checks for that, but MoveUp, MoveDown,
        /// TaskSetting and StartAllConvert use the result without a check and expect one of the
        /// eight types to be showing.
        /// </summary>
        protected override ObservableCollection<ConvertTaskModel> CurrentList
        {
            get
            {
                ObservableCollection<ConvertTaskModel> list=null;
                if (ShowConvertType==ConvertType.Word2PDF)
                {
                    list = Word2PdfList;
                }
                else if (ShowConvertType == ConvertType.Excel2PDF)
                {
                    list = Excel2PdfList;
                }
                else if (ShowConvertType == ConvertType.PPT2PDF)
                {
                    list = Ppt2PdfList;
                }
                else if (ShowConvertType == ConvertType.Image2PDF)
                {
                    list = Img2PdfList;
                }
                else if (ShowConvertType == ConvertType.OFD2PDF)
                {
                    list = Ofd2PdfList;
                }
                else if (ShowConvertType == ConvertType.CAD2PDF)
                {
                    list = CAD2PdfList;
                }
                else if (ShowConvertType == ConvertType.CAJ2PDF)
                {
                    list = CAJ2PdfList;
                }
                else if (ShowConvertType == ConvertType.HTML2PDF)
                {
                    list = HTML2PdfList;
                }
                return list;
            }
        }

        /// <summary>
        /// 是否合并单个PDF
        /// </summary>
        private bool isMergeIntoOnePdf = true;
        /// <summary>
        /// When true, image tasks are not finished one by one. StartConvert redirects to
        /// StartAllConvert, ConvertTaskSucceed skips per-file watermark and encryption, and
        /// AllConvertTaskCompleted builds a single PDF from the loaded images. A real change calls
        /// ReprepareCompletedTask.
        /// </summary>
        public bool IsMergeIntoOnePdf
        {
            get => isMergeIntoOnePdf;
            set
            {
                if(SetProperty(ref isMergeIntoOnePdf, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        /// <summary>
        /// Orientation, size and margins are passed to ImageHelp.PictureToPDF when images are
        /// merged. SetProperty returns true only for a new value, so assigning the current value
        /// again does not call ReprepareCompletedTask.
        /// </summary>
        private PDFDirectionEnum pdfDirection = PDFDirectionEnum.Portrait;
        public PDFDirectionEnum PDFDirection
        {
            get => pdfDirection;
            set
            {
                if (SetProperty(ref pdfDirection, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        private PDFMarginsEnum pdfMargins;
        public PDFMarginsEnum PDFMargins
        {
            get => pdfMargins;
            set
            {
                if (SetProperty(ref pdfMargins, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        private PDFSizeEnum pdfSize;
        public PDFSizeEnum PDFSize
        {
            get => pdfSize;
            set
            {
                if (SetProperty(ref pdfSize, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        private RecognitionEngineType recognitionEngineType;
        public RecognitionEngineType RecognitionEngineType
        {
            get => recognitionEngineType;
            set
            {
                if (SetProperty(ref recognitionEngineType, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        private ExcelUserPrintAreaEnum excelUserPrintAreaType;
        public ExcelUserPrintAreaEnum ExcelUserPrintAreaType
        {
            get => excelUserPrintAreaType;
            set
            {
                if (SetProperty(ref excelUserPrintAreaType, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        private ExcelToPdfThenCenterEnum excelToPdfThenCenterType = ExcelToPdfThenCenterEnum.No;
        public ExcelToPdfThenCenterEnum ExcelToPdfThenCenterType
        {
            get => excelToPdfThenCenterType;
            set
            {
                if (SetProperty(ref excelToPdfThenCenterType, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        private ExcelNotShowGridLinesEnum excelNotShowGridLinesType = ExcelNotShowGridLinesEnum.Display;
        public ExcelNotShowGridLinesEnum ExcelNotShowGridLinesType
        {
            get => excelNotShowGridLinesType;
            set
            {
                if (SetProperty(ref excelNotShowGridLinesType, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        /// <summary>
        /// The starting value depends on IsVip when the object is built: Custom for VIP users,
        /// Normal for everyone else. Loaded, Account_UserChanged and
        /// DefaultAccount_CurrentVipStatusChanged apply the same rule again later.
        /// </summary>
        private WaterMarkType waterMarkType = (Helper.SettingService.Instance.IsVip?WaterMarkType.Custom:WaterMarkType.Normal);

        /// <summary>
        /// Selects the watermark step after conversion. Custom uses WaterToolModel from the
        /// watermark dialog, Normal adds a default text watermark at opacity 0.3, and None adds no
        /// watermark.
        /// </summary>
        public WaterMarkType WaterMarkType
        {
            get => waterMarkType;
            set
            {
                // Non-VIP users can keep only Normal. Choosing Custom or None shows the upgrade
                // toast and puts the field back to Normal, and this path does not call
                // ReprepareCompletedTask.
                if (!SettingService.Instance.IsVip && value != WaterMarkType.Normal)
                {
                    ShowWaterLimitToast(value);
                    waterMarkType = WaterMarkType.Normal;
                }
                else
                {
                    if (waterMarkType != value)
                    {
                        waterMarkType = value;
                        ReprepareCompletedTask();
                    }
                }
                // Raised on every assignment, including refused ones, so a bound selector that
                // already shows the refused choice is moved back to the stored value.
                this.OnPropertyChanged(nameof(WaterMarkType));
            }
        }

        /// <summary>
        /// 是否使用图片PDF
        /// </summary>
        private bool isImagePDF;
        public bool IsImagePDF
        {
            get => isImagePDF;
            set
            {
                if (SetProperty(ref isImagePDF, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }


        /// <summary>
        /// 勾选添加密码
        /// </summary>
        private bool isPasswordChecked;
        /// <summary>
        /// With GlobalPassword set, this decides whether PDFEncrypter rewrites each finished
        /// output, and the merged image PDF, with a password.
        /// </summary>
        public bool IsPasswordChecked
        {
            get => isPasswordChecked;
            set
            {
                if (SetProperty(ref isPasswordChecked, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        /// <summary>
        /// The same string serves as both the user password and the owner password in PDFEncrypter.
        /// </summary>
        private string globalPassword;
        public string GlobalPassword
        {
            get => globalPassword;
            set
            {
                if (SetProperty(ref globalPassword, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }
        /// <summary>
        /// 水印实体
        /// </summary>
        public PDFWaterToolModel WaterToolModel { get; set; }

        /// <summary>
        /// Starts on the Word tab and wires the commands. The UserChanged subscription made here is
        /// removed only in the finalizer.
        /// </summary>
        public ToPDFTaskViewModel()
        {
            ShowConvertType = ConvertType.Word2PDF;

            TaskSettingCmd = new RelayCommand(TaskSetting);          
            MoveUpCommand = new RelayCommand<ConvertTaskModel>(MoveUp);
            MoveDownCommand = new RelayCommand<ConvertTaskModel>(MoveDown);
            ToPdfCopyErrorCmd = new RelayCommand<string>(CopyErrorAction);
            LoadedCommand=new RelayCommand(Loaded);

            AppManager.Current.Account.UserChanged += Account_UserChanged;

            
        }

        /// <summary>
        /// Sets the watermark again from VIP status whenever the account changes. It goes through
        /// the property, so a VIP gets Custom and anyone else gets Normal, which the setter
        /// accepts.
        /// </summary>
        private void Account_UserChanged(object sender, EventArgs e)
        {
            WaterMarkType = Helper.SettingService.Instance.IsVip ? WaterMarkType.Custom : WaterMarkType.Normal;
        }

        /// <summary>
        /// Runs when the view loads. Refreshing AddFileCmd makes it query CanAddFileMethod again,
        /// and that answer depends on whether CurrentList is empty.
        /// </summary>
        private void Loaded()
        {
            WaterMarkType = Helper.SettingService.Instance.IsVip ? WaterMarkType.Custom : WaterMarkType.Normal;
            AddFileCmd.NotifyCanExecuteChanged();
        }


        /// <summary>
        /// Removes the item and inserts it again one slot later. Example: in a five-item list, the
        /// item at index 2 is removed, leaving four, and inserted at 3. ReprepareCompletedTask runs
        /// after the reorder.
        /// </summary>
        private void MoveDown(ConvertTaskModel convertTaskModel)
        {
            int index = CurrentList.IndexOf(convertTaskModel);

            CurrentList.RemoveAt(index);
            CurrentList.Insert(index + 1, convertTaskModel);

            ReprepareCompletedTask();
        }

        /// <summary>
        /// Mirror of MoveDown: the item at index 2 is removed and inserted at 1. For the first item
        /// the insert index would be -1, so the view must not offer this command there.
        /// </summary>
        private void MoveUp(ConvertTaskModel convertTaskModel)
        {
            int index = CurrentList.IndexOf(convertTaskModel);

            CurrentList.RemoveAt(index);
            CurrentList.Insert(index - 1, convertTaskModel);

            ReprepareCompletedTask();
        }


        /// <summary>
        /// 图片方向设置
        /// </summary>
        private void TaskSetting()
        {
            // The dialog gets a new list built from CurrentList. Angles are read back from its
            // RotationImageList only when it closes with DialogResult true.
            ImageRotationWindow imageRotationWindow = new ImageRotationWindow(CurrentList.ToList());
            imageRotationWindow.ShowDialog();

            if (imageRotationWindow.DialogResult == true)
            {
                // Angles are copied by position, so index i of RotationImageList must be the same
                // image as index i of Img2PdfList. It also needs at least as many entries.
                for (int i = 0; i < Img2PdfList.Count; i++)
                {
                    Img2PdfList[i].RotateAngle = imageRotationWindow.image2PDFSettingViewModel.RotationImageList[i].RotateAngle;
                }
            }
        }

        /// <summary>
        /// Keeps the base VIP handling, then resets the watermark to Custom for VIP users or Normal
        /// for others.
        /// </summary>
        protected override void DefaultAccount_CurrentVipStatusChanged(bool isVip)
        {
            base.DefaultAccount_CurrentVipStatusChanged(isVip);
            WaterMarkType = isVip ? WaterMarkType.Custom: WaterMarkType.Normal;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        protected override void ItemFileDeleteMethod(object obj)
        {
            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Delete_File";
            // The list is picked from the model's own ConvertType, not from ShowConvertType, so
            // the item is removed from the list it was filed into. The cast expects obj to be a
            // ConvertTaskModel.
            var model=obj as ConvertTaskModel;
            if (model.ConvertType == ConvertType.Word2PDF)
            {
                Word2PdfList.Remove(model);
            }
            else if (model.ConvertType == ConvertType.Excel2PDF)
            {
                Excel2PdfList.Remove(model);
            }
            else if (model.ConvertType == ConvertType.PPT2PDF)
            {
                Ppt2PdfList.Remove(model);
            }
            else if (model.ConvertType == ConvertType.Image2PDF)
            {
                Img2PdfList.Remove(model);
            }
            else if (model.ConvertType == ConvertType.OFD2PDF)
            {
                Ofd2PdfList.Remove(model);
            }
            else if (model.ConvertType == ConvertType.CAD2PDF)
            {
                CAD2PdfList.Remove(model);
            }
            else if (model.ConvertType == ConvertType.CAJ2PDF)
            {
                CAJ2PdfList.Remove(model);
            }
            else if (model.ConvertType == ConvertType.HTML2PDF)
            {
                HTML2PdfList.Remove(model);
            }

            // A removal can empty a list, so both commands check again whether they can run.
            StartAllConvertCmd.NotifyCanExecuteChanged();
            ClearAllTaskCmd.NotifyCanExecuteChanged();

            BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType);
        }

        /// <summary>
        /// Shows a multi-select file dialog filtered to the current tab's formats. It reports Begin
        /// before the dialog opens and Finish or Cancel after it closes, then makes a task from
        /// each chosen file.
        /// </summary>
        protected override void AddFileMethodAsync(AddFileBehaviorEnum AddFileBehavior)
        {
            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Add_File_Select";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (ShowConvertType == ConvertType.Word2PDF)
            {
                openFileDialog.Filter = "WordFiles|*.doc;*.docx";
            }
            else if (ShowConvertType == ConvertType.Excel2PDF)
            {
                openFileDialog.Filter = "ExcelFiles|*.xls;*.xlsx;*.csv";
            }
            else if (ShowConvertType == ConvertType.PPT2PDF)
            {
                openFileDialog.Filter = "PPTFiles|*.ppt;*.pptx";
            }
            else if (ShowConvertType == ConvertType.Image2PDF)
            {
                openFileDialog.Filter = "ImageFiles|*.jpg;*.png;*.jpeg;*.bmp";
            }
            else if (ShowConvertType == ConvertType.OFD2PDF)
            {
                openFileDialog.Filter = "OFDFiles|*.ofd";
            }
            else if (ShowConvertType == ConvertType.CAD2PDF)
            {
                openFileDialog.Filter = "CADFiles|*.dxf;*.dwg";
            }
            else if (ShowConvertType == ConvertType.CAJ2PDF)
            {
                openFileDialog.Filter = "CAJFiles|*.caj";
            }
            else if (ShowConvertType == ConvertType.HTML2PDF)
            {
                openFileDialog.Filter = "HTMLFiles|*.html;*.htm";
            }
            openFileDialog.Multiselect = true;

            // Step "1" is sent when files are added. The convert paths send "2" and
            // AllConvertTaskCompleted sends "3".
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType, "Begin");
            BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "1");
            if (openFileDialog.ShowDialog() == true)
            {
                BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType, "Finish");
                foreach (var item in openFileDialog.FileNames.ToList())
                {
                    var fileInfo = new FileInfo(item);
                    // OFD files are also checked by content with OFDHelp.IsOFD. The first invalid
                    // file shows a message and returns. Files before it stay added, later files
                    // are skipped, and SelectedCount is not raised.
                    if (ShowConvertType == ConvertType.OFD2PDF&&!OFDHelp.IsOFD(fileInfo))
                    {
                        CommonMessageBox.Show($"文件\"{item}\"不是一个有效的OFD文件", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                        return;
                    }

                    GenerateNewTask(fileInfo);
                }


            }
            else
            {
                BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType, "Cancel");
            }

            // Raised after a cancel as well as after a successful pick.
            OnPropertyChanged(nameof(SelectedCount));
        }


        /// <summary>
        /// Clicking a tab opens the dialog only while that tab's list is empty. Any other trigger,
        /// or a null CurrentList, allows adding. Example: with two Word tasks, ClickTabItem returns
        /// false and Default returns true.
        /// </summary>
        protected override bool CanAddFileMethod(AddFileBehaviorEnum AddFileBehavior)
        {
            if (CurrentList!=null&&CurrentList.Count > 0 && AddFileBehavior == AddFileBehaviorEnum.ClickTabItem)
            {
                return false;
            }
            else
            {
                return true;
            }

        }


        /// <summary>
        /// Handles a drop of files. Each file goes to the list of its own format. If none of the
        /// new tasks matches the current tab, the view switches to the format of one of the dropped
        /// files.
        /// </summary>
        protected override void FileDropMethod(System.Windows.DragEventArgs e)
        {
            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Add_File_DragDrop";
            // Drops that carry no file names are ignored.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (fileList.Length == 0)
                return;
            if (!CanAddFileMethod(AddFileBehaviorEnum.Default))
            {
                return;
            }
            bool allDrag = true;
            ConvertTaskModel firstFile = null;
            foreach (string file in fileList)
            {
                var fileInfo = new FileInfo(file);
                //拖拽PDF时返回
                if (fileInfo.Extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    // A PDF anywhere in the drop ends the method. Files before it are already
                    // added, later files are skipped, and neither the tab switch nor the analytics
                    // at the end run.
                    return;
                }
                if (ShowConvertType == ConvertType.OFD2PDF && !OFDHelp.IsOFD(fileInfo))
                {
                    CommonMessageBox.Show($"文件\"{file}\"不是一个有效的OFD文件", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                    return;
                }

                // A null result is skipped and changes neither allDrag nor firstFile.
                var newFileModel = GenerateNewTask(fileInfo);
                if (newFileModel != null)
                {
                    // allDrag stays true only while no new task matches the current tab. firstFile
                    // is overwritten by each task that does not match, so it ends up holding the
                    // last one.
                    if (newFileModel.ConvertType == ShowConvertType)
                    {
                        allDrag = false;
                    }
                    else
                    {
                        firstFile = newFileModel;
                    }
                }
            }

            
            // Example: on the Word tab, dropping a.xlsx and then b.png gives each its own list and
            // switches to Image2PDF. Adding a.docx to the same drop keeps the Word tab.
            if(allDrag&&firstFile!=null)
            {
                ShowConvertType = firstFile.ConvertType;
            }

            BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType);
            BelviLixAnalyTool.SendNewReportStepName(ShowConvertType,"1");
        }

        /// <summary>
        /// Shows the rating toast for the current convert type, using its name as the key.
        /// </summary>
        protected override void Rate(ConvertTaskModel convertTaskModel)
        {
            LimitToastHelp.ShowRateToast(ShowConvertType.ToString(), ShowConvertType, ToastFunctEnum.ToastRate, "  亲，您对本次转换功能满意吗？");
        }

        /// <summary>
        /// Entry point for files opened from the shell context menu. It switches to tab p first, so
        /// the OFD check and the event location refer to that type, then adds each associated file.
        /// </summary>
        protected override void RightKeyMethod(ConvertType p)
        {
            Logger.LogInfo(MethodBase.GetCurrentMethod().DeclaringType.FullName + " " + MethodBase.GetCurrentMethod().Name);
            ShowConvertType = p;
            // Analytics are sent only when there were files. The OFD early return skips them as
            // well.
            if (App.AssociateFiles.Length > 0)
            {
                foreach (var item in App.AssociateFiles)
                {
                    var fileInfo = new FileInfo(item);
                    if (ShowConvertType == ConvertType.OFD2PDF && !OFDHelp.IsOFD(fileInfo))
                    {
                        CommonMessageBox.Show($"文件\"{item}\"不是一个有效的OFD文件", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                        return;
                    }
                    GenerateNewTask(fileInfo);
                }

                string eventName = "Convert_To_PDF";
                string eventLocation = ConfirmEventLocation();
                string eventActionType = "Add_File_Right_Click_Menu";

                BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType, "Finish");
                BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "1");
            }
        }

        /// <summary>
        /// Opens the upgrade option box after a non-VIP user picked Custom or None; None is
        /// reported as Remove_Watermark and anything else as Custom_Watermark. It is async void, so
        /// the calling setter goes on and resets the value to Normal without waiting for the box to
        /// close.
        /// </summary>
        public async void ShowWaterLimitToast(WaterMarkType waterMarkType)
        {
            string eventActionType = "Custom_Watermark";
            if (waterMarkType== WaterMarkType.None)
            {
                eventActionType = "Remove_Watermark";
            }
            var sssa= await LimitToastHelp.ShowOptionBox(eventActionType,ShowConvertType);
        }

        /// <summary>
        /// Adds the default text watermark at opacity 0.3. PDFAddWaterText writes a new file in the
        /// target's folder and returns its path; that file is copied over the target and then
        /// deleted, so the target keeps its name. Copy or delete errors are only reported for
        /// Word2PDF and PDF2Word and are rethrown for other types. An exception from
        /// PDFAddWaterText itself is outside the try and always propagates.
        /// </summary>
        private void AddWatermarkWater(string targPath,ConvertType convertType)
        {
            PDFWaterToolModel pDFWaterToolModel = new PDFWaterToolModel();
            pDFWaterToolModel.Opacity = 0.3f;
            string sPath = Path.GetDirectoryName(targPath);
            var rs = LimitToastHelp.PDFAddWaterText(pDFWaterToolModel, targPath, sPath);
            try
            {
                File.Copy(rs, targPath, true);
                File.Delete(rs);
            }
            catch (Exception e)
            {
                if(convertType == ConvertType.Word2PDF || convertType == ConvertType.PDF2Word)
                {
                    BelviLixAnalyTool.PdfWordConversionReport(convertType, "Add_Watermark_Exception", $"异常数据:{e}");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same replace-in-place flow as the overload above, but with the watermark model from the
        /// dialog. Here the whole sequence, PDFAddWaterText included, is inside the try.
        /// </summary>
        private void AddWatermarkWater(string targPath, PDFWaterToolModel pDFWaterToolModel, ConvertType convertType)
        {
            try
            {
                // The check reads the WaterToolModel property, not the parameter. Every caller in
                // this class passes WaterToolModel, so the two are null together, and the default
                // opacity-0.3 model is used when the dialog never stored one.
                if (WaterToolModel == null)
                {
                    pDFWaterToolModel = new PDFWaterToolModel();
                    pDFWaterToolModel.Opacity = 0.3f;
                }

                string sPath = Path.GetDirectoryName(targPath);
                var rs = LimitToastHelp.PDFAddWaterText(pDFWaterToolModel, targPath, sPath);
                File.Copy(rs, targPath, true);
                File.Delete(rs);
            }
            catch (Exception e)
            {
                if (convertType == ConvertType.Word2PDF || convertType == ConvertType.PDF2Word)
                {
                    BelviLixAnalyTool.PdfWordConversionReport(convertType, "Add_Watermark_Exception", $"异常数据:{e}");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Async void override that runs range fixing, the watermark dialog and VIP routing before
        /// the base batch starts.
        /// </summary>
        protected override async void StartAllConvert()
        {
            foreach (var model in CurrentList)
            {
                // A range that fails validation is replaced with a full range, capped for non-VIP
                // users. Example: TotalPage 12 gives "1-12" for a VIP user or when 12 is within
                // Constants.ConvertLimitNum; otherwise it gives "1-" followed by that limit.
                if (!DataValidationHelp.ToPDFSelectRangeValidation(model.SelectPageToConvert, model.TotalPage))
                {
                    if (Helper.SettingService.Instance.IsVip || model.TotalPage <= Constants.ConvertLimitNum)
                    {
                        model.SelectPageToConvert = string.Format("1-{0}", model.TotalPage);
                    }
                    else
                    {
                        model.SelectPageToConvert = string.Format("1-{0}", Constants.ConvertLimitNum);
                    }
                }
            }

            // With Custom, the watermark dialog must confirm before anything converts. Its
            // SureDelegate is TransAllModel, which stores the chosen model in WaterToolModel for
            // ConvertTaskSucceed and AllImgaeToPDFAsync. TaskModel is null here, whereas
            // StartConvert passes its single task.
            if (WaterMarkType == WaterMarkType.Custom)
            {
                var result = Dialog.Show<PdfSetWatermark>("MainWindow").Initialize<SetWaterMarkViewModel>(v =>
                  {
                      v.TaskModel = null;
                      v.SureDelegate = TransAllModel;
                  });

                // Any result other than true stops the run before any analytics are sent.
                bool resultAction = await result.GetResultAsync<bool>();//true是有数据
                if (resultAction != true)
                {
                    return;
                }
            }

            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Convert";

            BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Begin", CurrentList, null);


            // VIP users convert at once. Other users go through ShowLimitToastRuleAsync, which is
            // not awaited here; it shows the limit toast and starts the base batch only if the
            // toast returns true.
            if (Helper.SettingService.Instance.IsVip)
            {
                BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "2");
                base.StartAllConvert();
            }
            else
            {
                ShowLimitToastRuleAsync(eventName, ShowConvertType, eventLocation, eventActionType, null);
               
            }

        }

        /// <summary>
        /// Starts one task. With image merging on, a single start becomes a whole-list run, because
        /// the merged PDF is built from all loaded images.
        /// </summary>
        protected override async void StartConvert(ConvertTaskModel convertTaskModel)
        {
            if (ShowConvertType == ConvertType.Image2PDF && IsMergeIntoOnePdf)
            {
                StartAllConvert();
                return;
            }

          
            // Same range fixing as in StartAllConvert, applied to this task only.
            if (!DataValidationHelp.ToPDFSelectRangeValidation(convertTaskModel.SelectPageToConvert, convertTaskModel.TotalPage))
            {
                if (Helper.SettingService.Instance.IsVip || convertTaskModel.TotalPage <= Constants.ConvertLimitNum)
                {
                    convertTaskModel.SelectPageToConvert = string.Format("1-{0}", convertTaskModel.TotalPage);
                }
                else
                {
                    convertTaskModel.SelectPageToConvert = string.Format("1-{0}", Constants.ConvertLimitNum);
                }
            }

            if (WaterMarkType == WaterMarkType.Custom)
            {
                var result = Dialog.Show<PdfSetWatermark>("MainWindow").Initialize<SetWaterMarkViewModel>(v =>
                  {
                      v.TaskModel = convertTaskModel;
                      v.SureDelegate = TransAllModel;
                  });

                bool resultAction = await result.GetResultAsync<bool>();//true是有数据
                if (resultAction != true)
                {
                    return;
                }
            }
            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Convert";

            BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Begin", null, convertTaskModel);

            // VIP users go straight to the base conversion after step "2". Non-VIP CAD files are
            // checked by size, and other non-VIP formats go through ShowLimitToastRuleAsync
            // without being awaited.
            if (Helper.SettingService.Instance.IsVip)
            {
                BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "2");
                base.StartConvert(convertTaskModel);
            }
            else
            {
                if (ShowConvertType == ConvertType.CAD2PDF)
                {
                    // Non-VIP CAD files larger than 2097152 bytes (2 MiB) are refused: the limit
                    // toast is shown, its result is ignored, and the task is reported as Cancel.
                    // Smaller CAD files convert without the limit toast that other formats get.
                    if (convertTaskModel.FileSize > 2097152L)
                    {
                        _ = await LimitToastHelp.ShowLimitToastAsync(eventName, ShowConvertType, true, false, false, FunctEventType.Function_Default);
                        BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Cancel", null, convertTaskModel);

                        return;
                    }
                    else
                    {
                        BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "2");
                        base.StartConvert(convertTaskModel);
                    }
                }
                else
                {
                    ShowLimitToastRuleAsync(eventName, ShowConvertType, eventLocation, eventActionType, convertTaskModel);
                }

            }
        }

        /// <summary>
        /// SureDelegate target for the watermark dialog. It keeps the last confirmed model in
        /// WaterToolModel for every task, whichever taskModel is passed.
        /// </summary>
        public void TransAllModel(PDFWaterToolModel model, ConvertTaskModel taskModel)
        {
            WaterToolModel = model;
        }
        /// <summary>
        /// Shows the limit toast and converts only if it returns true; otherwise it reports Cancel
        /// for the whole list or for the single task. A null convertTaskModel means the whole list.
        /// </summary>
        public async Task ShowLimitToastRuleAsync(string eventName, ConvertType converEnumType, string eventLocation, string eventActionType, ConvertTaskModel convertTaskModel)
        {
            bool showLimitDialog = await LimitToastHelp.ShowLimitToastAsync(eventName, converEnumType, false, true, false, FunctEventType.Function_Default);
            if (showLimitDialog)
            {
                if(convertTaskModel is null)
                {
                    // Ranges are fixed again here, with IsVip read after the toast has closed.
                    foreach (var model in CurrentList)
                    {
                        if (!DataValidationHelp.ToPDFSelectRangeValidation(model.SelectPageToConvert, model.TotalPage))
                        {
                            if (Helper.SettingService.Instance.IsVip || model.TotalPage <= Constants.ConvertLimitNum)
                            {
                                model.SelectPageToConvert = string.Format("1-{0}", model.TotalPage);
                            }
                            else
                            {
                                model.SelectPageToConvert = string.Format("1-{0}", Constants.ConvertLimitNum);
                            }
                        }
                    }

                    BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "2");
                    base.StartAllConvert();
                }
                else
                {
                    BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "2");
                    base.StartConvert(convertTaskModel);
                }
            }
            else
            {
                if (convertTaskModel is null)
                {
                    BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Cancel", CurrentList, null);
                }
                else
                {
                    BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Cancel", null, convertTaskModel);
                }
            }
        }




        /// <summary>
        /// Picks the format from the lower-cased extension, so "Report.DOCX" maps to Word2PDF. An
        /// unknown extension gives null and no task. The task's source path is the file's full
        /// path.
        /// </summary>
        protected override ConvertTaskModel CreateTaskModel(FileInfo fileInfo)
        {
            ConvertType convertType = ConvertType.Word2PDF;
            switch (fileInfo.Extension.ToLower())
            {
                case ".doc":
                case ".docx":
                    convertType = ConvertType.Word2PDF;
                    break;
                case ".xls":
                case ".csv":
                case ".xlsx":
                    convertType = ConvertType.Excel2PDF;
                    break;
                case ".ppt":
                case ".pptx":
                    convertType = ConvertType.PPT2PDF;
                    break;
                case ".jpg":
                case ".bmp":
                case ".png":
                case ".jpeg":
                    convertType = ConvertType.Image2PDF;
                    break;
                case ".ofd":
                    convertType = ConvertType.OFD2PDF;
                    break;
                case ".dwg":
                case ".dxf":
                    convertType = ConvertType.CAD2PDF;
                    break;
                case ".caj":
                    convertType = ConvertType.CAJ2PDF;
                    break;
                case ".htm":
                case ".html":
                    convertType = ConvertType.HTML2PDF;
                    break;
                default:
                    return null;
            }

            var newTaskModel = new ToPDFConvertTaskModel(fileInfo.FullName)
            {
                ConvertType = convertType
            };

            return newTaskModel;
        }

    

        /// <summary>
        /// Files a task into the list of its own ConvertType. CheckTaskExistState runs against a
        /// snapshot of that list, and a task it reports as already present is not added. A type
        /// outside the eight cases is ignored, but the notifications at the end still fire.
        /// </summary>
        protected override void AddGeneratedTask(ConvertTaskModel taskModel)
        {
            if (taskModel is null)
            {
                return;
            }
            Logger.LogInfo(MethodBase.GetCurrentMethod().DeclaringType.FullName + " " + MethodBase.GetCurrentMethod().Name);

            bool pdfExist = false;
            switch (taskModel.ConvertType)
            {
                case ConvertType.Word2PDF:
                    pdfExist = CheckTaskExistState(Word2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        Word2PdfList.Add(taskModel);
                    }
                    break;
                case ConvertType.Excel2PDF:
                    pdfExist = CheckTaskExistState(Excel2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        Excel2PdfList.Add(taskModel);
                    }
                    break;
                case ConvertType.PPT2PDF:
                    pdfExist = CheckTaskExistState(Ppt2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        Ppt2PdfList.Add(taskModel);
                    }
                    break;
                case ConvertType.Image2PDF:
                    pdfExist = CheckTaskExistState(Img2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        Img2PdfList.Add(taskModel);
                    }
                    break;
                case ConvertType.OFD2PDF:
                    pdfExist = CheckTaskExistState(Ofd2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        Ofd2PdfList.Add(taskModel);
                    }
                    break;
                case ConvertType.CAD2PDF:
                    pdfExist = CheckTaskExistState(CAD2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        CAD2PdfList.Add(taskModel);
                    }
                    break;
                case ConvertType.CAJ2PDF:
                    pdfExist = CheckTaskExistState(CAJ2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        CAJ2PdfList.Add(taskModel);
                    }
                    break;
                case ConvertType.HTML2PDF:
                    pdfExist = CheckTaskExistState(HTML2PdfList.ToList(), taskModel);
                    if (pdfExist == false)
                    {
                        HTML2PdfList.Add(taskModel);
                    }
                    break;
            }
            ClearAllTaskCmd.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsDisplayGuidance));
        }




        /// <summary>
        /// Maps the current tab to the location string used in analytics. Types without a case
        /// report as Word_to_PDF.
        /// </summary>
        protected override string ConfirmEventLocation()
        {
            string eventLocation = "Word_to_PDF";
            switch (ShowConvertType)
            {
                case ConvertType.Word2PDF:
                    eventLocation = "Word_to_PDF";
                    break;
                case ConvertType.Excel2PDF:
                    eventLocation = "Excel_to_PDF";
                    break;
                case ConvertType.PPT2PDF:
                    eventLocation = "PPT_to_PDF";
                    break;
                case ConvertType.Image2PDF:
                    eventLocation = "Image_to_PDF";
                    break;
                case ConvertType.OFD2PDF:
                    eventLocation = "OFD_to_PDF";
                    break;
                case ConvertType.CAD2PDF:
                    eventLocation = "CAD_to_PDF";
                    break;
                case ConvertType.CAJ2PDF:
                    eventLocation = "CAJ_to_PDF";
                    break;
                case ConvertType.HTML2PDF:
                    eventLocation = "HTML_to_PDF";
                    break;
                default:
                    break;
            }
            return eventLocation;
        }

        /// <summary>
        /// Builds the tab-switch action name for analytics from ShowConvertType. Types without a
        /// case keep Switch_Word_to_PDF.
        /// </summary>
        protected override string ConfirmFunSwitchEventActionType()
        {
            string eventActionType = "Switch_Word_to_PDF";
            switch (ShowConvertType)
            {
                case ConvertType.Word2PDF:
                    eventActionType = "Switch_Word_to_PDF";
                    break;
                case ConvertType.Excel2PDF:
                    eventActionType = "Switch_Excel_to_PDF";
                    break;
                case ConvertType.PPT2PDF:
                    eventActionType = "Switch_PPT_to_PDF";
                    break;
                case ConvertType.Image2PDF:
                    eventActionType = "Switch_Image_to_PDF";
                    break;
                case ConvertType.OFD2PDF:
                    eventActionType = "Switch_OFD_to_PDF";
                    break;
                case ConvertType.CAD2PDF:
                    eventActionType = "Switch_CAD_to_PDF";
                    break;
                case ConvertType.CAJ2PDF:
                    eventActionType = "Switch_CAD_to_PDF";
                    break;
                case ConvertType.HTML2PDF:
                    eventActionType = "Switch_HTML_to_PDF";
                    break;
                default:
                    break;
            }
            return eventActionType;
        }

        /// <summary>
        /// Name of the thread the base class keeps alive for this screen's conversions.
        /// </summary>
        protected override string KeepAliveThreadName()
        {
            return "ToPDFThread";
        }

        /// <summary>
        /// Post-processes one finished output at TargetPath. It reports Finish, trims the PDF to
        /// the chosen pages or applies the free page limit, adds the watermark, then encrypts. Each
        /// step works in place on the same path, so it reads the previous step's result.
        /// </summary>
        protected override void ConvertTaskSucceed(ConvertTaskModel convertTaskModel)
        {
            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType ="Convert";

            BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Finish", null, convertTaskModel);
            string sPath = convertTaskModel.TargetPath;    
            // Whole-document outputs: the "全部" selection, plus every image or OFD task whatever
            // its range. For non-VIP users the output is first passed to PDFSplitAndMerge with
            // Constants.ConvertLimitNum.
            if (convertTaskModel.SelectPageToConvert.Equals("全部")||convertTaskModel.ConvertType == ConvertType.Image2PDF||convertTaskModel.ConvertType == ConvertType.OFD2PDF)
            {
                if (!SettingService.Instance.IsVip) 
                {
                    LimitToastHelp.PDFSplitAndMerge(sPath, Constants.ConvertLimitNum, false, false);
                }
                // Merged image runs stop here without watermark or encryption, because
                // AllImgaeToPDFAsync applies both to the merged file.
                if (ShowConvertType == ConvertType.Image2PDF && IsMergeIntoOnePdf)
                {
                    return;
                }
                if (WaterMarkType == WaterMarkType.Custom)
                {
                    AddWatermarkWater(sPath, WaterToolModel, convertTaskModel.ConvertType);
                }
                else if (WaterMarkType == WaterMarkType.Normal)
                {
                    AddWatermarkWater(sPath, convertTaskModel.ConvertType);
                }
            }
            else
            {
                // Page-range outputs. The range is split on '-' with empty parts dropped, so "5"
                // gives one number and "3-8" gives two. Any range with more parts matches neither
                // branch, and the output stays as converted.
                string fileName = Path.GetFileNameWithoutExtension(sPath);
                string extension = Path.GetExtension(sPath);
                string[] arr = convertTaskModel.SelectPageToConvert.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                // The dedupe call is given the output's own existing path. Its result is the
                // temporary file that receives the extracted pages before they are moved back over
                // sPath.
                string newSavePath = FileNameCheckHelper.GetNewPathForDupes(Path.GetDirectoryName(sPath) + "\\" + fileName + extension);
                int pageSize = convertTaskModel.TotalPage;
                // The real page count is read from the output PDF. If it cannot be read, the
                // method returns and skips watermark and encryption.
                try
                {
                    using (iTextSharp.text.pdf.PdfReader pdfOne = new iTextSharp.text.pdf.PdfReader(sPath))
                    {
                       
                        pageSize = pdfOne.NumberOfPages;
                        pdfOne.Close();
                    }
                }
                catch (System.Exception) { return; }

                if (arr.Count() == 1)
                {
                    if(int.TryParse(arr[0], out int pageNumber))
                    {
                        // A page past the end is clamped to the last page; for example "9" on a
                        // 6-page PDF extracts only page 6. Success also needs sPath to exist. The
                        // original is then deleted and the extract takes its name before the
                        // watermark is added.
                        if(Helper.PDFHelp.PdfExtractorUtility.ExtractPages(sPath, newSavePath,pageNumber > pageSize ? pageSize : pageNumber, pageNumber > pageSize ? pageSize : pageNumber) && File.Exists(sPath))
                        {
                            File.Delete(sPath);//删除原PDF文件
                            System.IO.File.Move(newSavePath,sPath);
                            if(WaterMarkType == WaterMarkType.Custom)
                            {
                                AddWatermarkWater(sPath,WaterToolModel, convertTaskModel.ConvertType);
                            }
                            else if(WaterMarkType == WaterMarkType.Normal)
                            {
                                AddWatermarkWater(sPath, convertTaskModel.ConvertType);
                            }
                        }
                        else
                        {
                            convertTaskModel.ExecuteState = ExecuteState.Failed;
                        }
                    }
                    else
                    {
                        convertTaskModel.ExecuteState = ExecuteState.Failed;
                    }
                }
                else if(arr.Count() == 2)
                {
                    if(int.TryParse(arr[0], out int one) && int.TryParse(arr[1],out int two))
                    {
                        // A reversed range is swapped, so "8-3" is handled as 3-8.
                        if (one > two)
                        {
                            int temp = one;
                            one = two;
                            two = temp + 0;
                        }
                        // 免费用户超出限制页数时按限制页数转换（超出部分去除）
                        if (two > Constants.ConvertLimitNum && !SettingService.Instance.IsVip)
                        {
                            // For a non-VIP user whose range ends past the limit, the range
                            // becomes 1 to the smaller of TotalPage and the limit, and the chosen
                            // start is discarded. Example: with a limit L below 20, "3-20" on a
                            // 30-page file becomes 1-L.
                            one=1;
                            two = convertTaskModel.TotalPage > Constants.ConvertLimitNum ? Constants.ConvertLimitNum : convertTaskModel.TotalPage;
                        }
                        bool ExtractPages;
                        // 选择的页码范围大于了总页数
                        if (convertTaskModel.TotalPage>0)
                        {
                            // Both ends are clamped to TotalPage as stored on the task, not to the
                            // pageSize read above. When TotalPage is 0 or less, the range is
                            // passed as it is.
                            ExtractPages=Helper.PDFHelp.PdfExtractorUtility.ExtractPages(sPath, newSavePath, one > convertTaskModel.TotalPage ? convertTaskModel.TotalPage : one, two > convertTaskModel.TotalPage ? convertTaskModel.TotalPage : two);
                        }
                        else
                        {
                            ExtractPages = Helper.PDFHelp.PdfExtractorUtility.ExtractPages(sPath, newSavePath, one, two);
                        }


                        // Same replace-and-watermark sequence as the single-page branch. A failed
                        // extraction marks the task Failed, but encryption below still runs.
                        if (ExtractPages)
                        {
                            File.Delete(sPath);//删除原PDF文件
                            System.IO.File.Move(newSavePath, sPath);
                            if (WaterMarkType == WaterMarkType.Custom)
                            {
                                AddWatermarkWater(sPath, WaterToolModel, convertTaskModel.ConvertType);
                            }
                            else if (WaterMarkType == WaterMarkType.Normal)
                            {
                                AddWatermarkWater(sPath, convertTaskModel.ConvertType);
                            }
                        }
                        else
                        {
                            convertTaskModel.ExecuteState = ExecuteState.Failed;
                        }
                    }
                    else
                    {
                        convertTaskModel.ExecuteState = ExecuteState.Failed;
                    }
                }
                
            }


            // Runs on every path that did not return early, including tasks just marked Failed.
            // PDFEncrypter itself returns early when password protection is off.
            PDFEncrypter(convertTaskModel.TargetPath);
        }

        /// <summary>
        /// Reports the failure together with the task's ExecuteFailedReason.
        /// </summary>
        protected override void ConvertTaskFailed(ConvertTaskModel convertTaskModel)
        {
            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Convert";
            BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Failed", null, convertTaskModel, convertTaskModel.ExecuteFailedReason);
        }

        /// <summary>
        /// Called when the base run finishes. For merged images it builds the single PDF and shows
        /// the outcome. Unless that merge failed, it then shows the non-VIP limit toast and reports
        /// the success rate.
        /// </summary>
        protected override async void AllConvertTaskCompleted(float successRate)
        {
            BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "3");
            bool conversionComplete=true;
            if (ShowConvertType == ConvertType.Image2PDF && IsMergeIntoOnePdf)
            {
                // The merge needs at least one task whose DisplayStatus.LoadState is Loaded. If
                // there is none, a message appears and conversionComplete stays true, so the limit
                // toast and rate report still run.
                if (CurrentList.Count(x => x.DisplayStatus.LoadState == LoadState.Loaded) > 0)
                {
                    conversionComplete = await AllImgaeToPDFAsync();

                    if (conversionComplete)
                    {
                        // The success window is built on the dispatcher with the main window as
                        // owner, and gets StartCloseTimer with the success text before it is shown
                        // modally.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var window = new SuccessInfoWindow();
                            window.StartCloseTimer("转换成功");
                            window.Owner = Application.Current.MainWindow;
                            window.ShowDialog();
                        });
                    }
                    else
                    {
                        CommonMessageBox.Show("转换失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                    }
                }
                else
                {
                    CommonMessageBox.Show("至少需要一项可用任务才能转换", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                }

            }

            if (conversionComplete)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    string eventName = "Convert_To_PDF";
                    if (!Helper.SettingService.Instance.IsVip)
                    {
                        // The limit toast is not awaited. The success rate is formatted with
                        // float.ToString and sent right after.
                        LimitToastHelp.ShowLimitToastAsync(eventName, ShowConvertType, false, false, false, FunctEventType.Function_Default);
                    }
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("成功率", successRate.ToString());
                    BelviLixAnalyTool.SendTransRateReporty("Conversion_Success_Rate", ShowConvertType.ToString(), eventName, properties);
                });
             
            }
           
        }

        /// <summary>
        /// Builds one PDF from the loaded images in Img2PdfList and returns whether it worked. The
        /// folder is the first task's source folder, or OutputCustomPath when output to the
        /// original path is off. The name is the first task's file name with .pdf, made unique; for
        /// example a first image a.png gives a.pdf or a free variant of it.
        /// </summary>
        private async Task<bool> AllImgaeToPDFAsync()
        {
            string sPath = Path.GetDirectoryName(CurrentList[0].SourcePath);
            if (IsOutputOriginalPath == false)
            {
                sPath = OutputCustomPath;
            }
            var outputPath= FileNameCheckHelper.GetNewPathForDupes(sPath + "\\" + Path.GetFileNameWithoutExtension(CurrentList[0].FileName) + ".pdf");
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            // Non-VIP users get at most the first five positions, indices 0 to 4, and only the
            // Loaded ones. Example: with seven images and index 2 not loaded, images 0, 1, 3 and 4
            // are merged. VIP users get every loaded image. Each source path maps to its task's
            // RotateAngle.
            if (!Helper.SettingService.Instance.IsVip)
            {
                for (int i = 0; i < Img2PdfList.Count; i++)
                {
                    if (i <= 4 && Img2PdfList[i].DisplayStatus.LoadState == LoadState.Loaded)
                    {
                        dictionary.Add(Img2PdfList[i].SourcePath, Img2PdfList[i].RotateAngle);
                    }
                }
            }
            else
            {
                foreach (var item in Img2PdfList)
                {
                    if (item.DisplayStatus.LoadState == LoadState.Loaded)
                    {
                        dictionary.Add(item.SourcePath, item.RotateAngle);
                    }
                }
            }
            try
            {
                // PictureToPDF gets the images with their rotations plus the orientation, size and
                // margin options. Item1 is the success flag and Item2 the failure text sent in the
                // report.
                var conversionResults = await ImageHelp.PictureToPDF(dictionary, outputPath, PDFDirection, PDFSize, PDFMargins);
                if (conversionResults.Item1)
                {
                    if (WaterMarkType == WaterMarkType.Custom)
                    {
                        AddWatermarkWater(outputPath, WaterToolModel,ConvertType.Image2PDF);
                    }
                    else if (WaterMarkType == WaterMarkType.Normal)
                    {
                        AddWatermarkWater(outputPath, ConvertType.Image2PDF);
                    }
                    // The merged file becomes the TargetPath only of tasks that are selected and
                    // in the Succeed state.
                    foreach (var item in Img2PdfList)
                    {
                        if (item.ExecuteState == ExecuteState.Succeed && item.Selected)
                        {
                            item.TargetPath = outputPath;
                        }
                    }

                    // Encryption comes after the watermark, the same order as in
                    // ConvertTaskSucceed. Explorer then opens with the new file selected.
                    PDFEncrypter(outputPath);

                    Process.Start("Explorer.exe", "/select," + outputPath);
                    return true;
                }
                else
                {
                    CommonMessageBox.Show("图片转换失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                    BelviLixAnalyTool.SendEveryTasks("Convert_To_PDF", ConfirmEventLocation(), "Convert", "Failed", CurrentList, null, conversionResults.Item2, true);
                    return false;
                }
            }
            catch (Exception e)
            {
                BelviLixAnalyTool.SendEveryTasks("Convert_To_PDF", ConfirmEventLocation(), "Convert", "Failed", CurrentList, null, e.ToString(), true);
                return false;
            }
          
        }

        /// <summary>
        /// IUACDrag entry that receives file paths directly. It follows FileDropMethod, including
        /// the tab switch when no new task matches the current tab, but it does not stop on PDF
        /// files.
        /// </summary>
        public void UACDragDropAddFile(string[] files)
        {
            string eventName = "Convert_To_PDF";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Add_File_DragDrop";
            if (files.Length == 0)
                return;
            if (!CanAddFileMethod(AddFileBehaviorEnum.Default))
            {
                return;
            }
            bool allDrag = true;
            ConvertTaskModel firstFile = null;
            foreach (string file in files)
            {
                var fileInfo = new FileInfo(file);
                
                if (ShowConvertType == ConvertType.OFD2PDF && !OFDHelp.IsOFD(fileInfo))
                {
                    CommonMessageBox.Show($"文件\"{file}\"不是一个有效的OFD文件", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                    return;
                }

                var newFileModel = GenerateNewTask(fileInfo);
                if (newFileModel != null)
                {
                    if (newFileModel.ConvertType == ShowConvertType)
                    {
                        allDrag = false;
                    }
                    else
                    {
                        firstFile = newFileModel;
                    }
                }
            }


            if (allDrag && firstFile != null)
            {
                ShowConvertType = firstFile.ConvertType;
            }

            BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType);

            BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "1");
        }

        /// <summary>
        /// Rewrites a PDF with a password in place: each page is copied into a new file with the
        /// _已加密 suffix, which then replaces the original under the original name. It returns at
        /// once when the checkbox is off, or when the password is empty and the file exists.
        /// Exceptions are caught and not reported.
        /// </summary>
        public void PDFEncrypter(string targetPath)
        {
            //删除原PDF
            //重命名PDF
            if (!IsPasswordChecked||string.IsNullOrEmpty(GlobalPassword) && File.Exists(targetPath))
            {
                return;
            }

            string folder = Path.GetDirectoryName(targetPath);
            string fileName = Path.GetFileNameWithoutExtension(targetPath);
            string extension = "pdf";
            string pwdStr = GlobalPassword;
            // Example: report.pdf gets report_已加密.pdf in the same folder, or a free variant from
            // GetNewPathForDupes, as the temporary encrypted copy.
            string newPwdPath =FileNameCheckHelper.GetNewPathForDupes(folder+"\\"+ fileName + "_已加密." + extension);

            PdfReader reader = null;   //PDF文档读取器
            iTextSharp.text.Document document = null; //操作的Document对象
            FileStream fileStream = null;   //用于操作文件的FileStream流对象
            try
            {
                //实例化PDFReader读入文件
                reader = new PdfReader(targetPath);
                // The Document is sized from page 1 of the source.
                document = new iTextSharp.text.Document(reader.GetPageSize(1)); //实例化Document 对象
                // SetEncryption below passes true for 128-bit strength, the same password for user
                // and owner, and allows only printing and copying.
                fileStream = new FileStream(newPwdPath, System.IO.FileMode.Create);   //通过FileStream定义一个文件保存与路径

                //实例化pdfCopy pdf复制器
                PdfCopy pdfCopy = new PdfCopy(document, fileStream);

                //将需要加密的文档对象，方式加密。两个参数为一个为用户密码，一个为管理员密码
                pdfCopy.SetEncryption(true, pwdStr, pwdStr, PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_COPY);

                //打开Document对象
                document.Open();

                //循环pdf的每一页面，导入document
                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    //创建PDF页面导入对象，变量为 要操作 的pdf复制器
                    PdfImportedPage importedPage = pdfCopy.GetImportedPage(reader, i);
                    //将当前页面导入新PDF
                    pdfCopy.AddPage(importedPage);
                }
                // Closing the document finishes the encrypted file. The reader and stream are
                // released before File.Delete so that neither file is still open, and each
                // reference is set to null so the finally block does not close it a second time.
                document.Close();   //关闭Document对象
                document = null;
                reader.Close(); //关闭PDF文档读取器
                reader = null;
                fileStream.Dispose(); //释放fileStream流对象，如果不使用将一起释放,释放句柄
                fileStream = null;

                // The original is deleted and the encrypted copy takes its name, so callers keep
                // using the same targetPath.
                File.Delete(targetPath);//删除原PDF文件
                System.IO.File.Move(newPwdPath, targetPath);//新加密PDF命名为原PDF名,偷天换日==
            }
            catch (Exception e)
            {
               
            }
            finally
            {
                // Cleanup after a failure. Each close has its own guard, so an error in one does
                // not stop the others.
                try
                { if (document != null)
                    { document.Close(); }
                
                }catch{ }
                try
                {
                    if (reader != null)
                    {  reader.Close(); }
                    
                }
                catch { }
                if (fileStream != null) { fileStream.Dispose(); }
                
            }
        }

        /// <summary>
        /// Same extension mapping as the other CreateTaskModel, but the task's source path is
        /// decryptFilePath, while the format still comes from fileInfo's extension.
        /// </summary>
        protected override ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            ConvertType convertType = ConvertType.Word2PDF;
            switch (fileInfo.Extension.ToLower())
            {
                case ".doc":
                case ".docx":
                    convertType = ConvertType.Word2PDF;
                    break;
                case ".xls":
                case ".csv":
                case ".xlsx":
                    convertType = ConvertType.Excel2PDF;
                    break;
                case ".ppt":
                case ".pptx":
                    convertType = ConvertType.PPT2PDF;
                    break;
                case ".jpg":
                case ".bmp":
                case ".png":
                case ".jpeg":
                    convertType = ConvertType.Image2PDF;
                    break;
                case ".ofd":
                    convertType = ConvertType.OFD2PDF;
                    break;
                case ".dwg":
                case ".dxf":
                    convertType = ConvertType.CAD2PDF;
                    break;
                case ".caj":
                    convertType = ConvertType.CAJ2PDF;
                    break;
                case ".htm":
                case ".html":
                    convertType = ConvertType.HTML2PDF;
                    break;
                default:
                    return null;
            }

            var newTaskModel = new ToPDFConvertTaskModel(decryptFilePath)
            {
                ConvertType = convertType
            };

            return newTaskModel;
        }

        /// <summary>
        /// Removes the UserChanged handler added in the constructor.
        /// </summary>
        ~ToPDFTaskViewModel()
        {
            AppManager.Current.Account.UserChanged -= Account_UserChanged;
        }
    }
}
