/*
 * Drives the PDF merge page. It keeps the list of added PDF tasks, lets the user reorder them and
 * choose pages per file, and then does one of two things depending on IsMultipleIntoOne: it merges
 * the selected entries into one new PDF, or it hands each task to the base class's per-file
 * conversion. Files arrive from the file dialog, drag and drop, UAC drag and drop or the
 * right-click launch list, and each route calls GenerateNewTask. The overrides CreateTaskModel and
 * AddGeneratedTask build PdfMergeTaskModel entries and add them to PdfList without duplicates. For
 * non-VIP users with two or more selected files, the limit toast is shown before and after
 * merging.
 */
using PDFConverter.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using System;
using PDFConverter.Models;
using PDFConverter.Views;
using PDFConverter.Enums;
using System.Windows;
using Microsoft.Win32;
using PDFConverter.Helper.PDFHelp;
using System.Diagnostics;
using PDFConverter.Helper;
using PDFConverter.Utils;
using PDFConverter.LimitToast;
using PDFConverter.ViewModels;
using CommunityToolkit.Mvvm.Input;
using NLog;
using System.Runtime.Remoting.Activation;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// PDF合并的ViewModel
    /// </summary>
    public class MergePdfViewModel : ConvertViewModelBase, IUACDrag
    {
        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Page size passed to PDFMergeHelp.MergePDF when several files are combined into one.
        /// </summary>
        PDFConverter.Enums.PDFSizeEnum pdfSize;
        /// <summary>
        /// Points the base class at PdfList, so its shared operations (counting, First(),
        /// conversion) all act on the same collection the ListBox shows.
        /// </summary>
        protected override ObservableCollection<PDFConverter.Models.ConvertTaskModel> CurrentList
        {
            get
            {
                return PdfList;
            }
        }
        public RelayCommand<ListBoxItem> MoveUpCommand { get; private set; }
        public RelayCommand<ListBoxItem> MoveDownCommand { get; private set; }
        public RelayCommand<ListBoxItem> TaskSettingCmd { get; private set; }
        public ObservableCollection<PDFConverter.Models.ConvertTaskModel> PdfList { get; set; } = new ObservableCollection<PDFConverter.Models.ConvertTaskModel>();
        /// <summary>
        /// Defaults to 2 and raises change notification on every set, even when the value is
        /// unchanged.
        /// </summary>
        private int numOfMergePages = 2;
        public int NumOfMergePages
        {
            get { return numOfMergePages; }
            set
            {
                this.numOfMergePages = value;
                OnPropertyChanged("NumOfMergePages");
            }
        }

        public PDFConverter.Enums.PDFSizeEnum PDFSize
        {
            get { return pdfSize; }
            set
            {
                this.pdfSize = value;
                OnPropertyChanged("PDFSize");
            }
        }
        bool isMultipleIntoOne;
        public bool IsMultipleIntoOne
        {
            get { return isMultipleIntoOne; }
            // After storing the flag, CanStartAllConvert is re-run, because whether "start all" is
            // possible depends on the merge mode.
            set { base.SetProperty<bool>(ref isMultipleIntoOne, value); CanStartAllConvert(); }
        }

        public MergePdfViewModel()
        {
            MoveUpCommand = new RelayCommand<ListBoxItem>(MoveUp);
            MoveDownCommand = new RelayCommand<ListBoxItem>(MoveDown);
            TaskSettingCmd = new RelayCommand<ListBoxItem>(TaskSetting);
            ShowConvertType = PDFConverter.Enums.ConvertType.PDFMerge;
        }

        /// <summary>
        /// Reports a finished merge using the first list entry as the event's task, then shows a
        /// modal success window owned by the main window that closes itself on a timer.
        /// </summary>
        private void OpenSuccessInfoWindow()
        {
            var taskModel = CurrentList.First();
            BelviLixAnalyTool.SendEveryTasks("PDF_Merge", "", "Merge", "Finish", null, taskModel);
            SuccessInfoWindow successInfo = new SuccessInfoWindow();
            successInfo.StartCloseTimer("合并成功");
            successInfo.Owner = Application.Current.MainWindow;
            successInfo.ShowDialog();
        }

        /// <summary>
        /// Entry point for merge-into-one mode. The arguments are not read: the list is rebuilt
        /// from every PdfList entry whose Selected flag is set, in the current list order, and that
        /// order becomes the page order of the output.
        /// </summary>
        private async void MergePdf(PDFConverter.Models.ConvertTaskModel taskModel, bool isAll)
        {
            string name = "PDF_Merge";
            string actionType = "Merge";
            ObservableCollection<PDFConverter.Models.ConvertTaskModel> list = new ObservableCollection<PDFConverter.Models.ConvertTaskModel>(PdfList.Where(x => x.Selected).ToArray());
            // VIP users skip the file-count check and the limit toast here; MargeFileActionAsync
            // still rejects fewer than two files.
            if (SettingService.Instance.IsVip)
            {
                logger.Debug("开始转换任务");
                await MargeFileActionAsync(list);
                return;
            }

            var m_IsVip = SettingConfig.Instance.IsVip();
            var m_Launch_Days = SettingConfig.Instance.LaunchDays;
            var m_Launch_Times = SettingConfig.Instance.LaunchTimes;
            // Non-VIP users with two or more selected files must get past the limit toast first; a
            // false result from ShowLimitToastAsync ends the method without merging.
            if (list != null && list.Count >= 2)
            {
                bool continueToMerge = await LimitToastHelp.ShowLimitToastAsync(name, PDFConverter.Enums.ConvertType.PDFMerge, false, true);
                if (continueToMerge)
                {
                    await MargeFileActionAsync(list);
                }
                return;
            }
            // Reached only by non-VIP users with fewer than two selected files. It shows the
            // localized "at least two files" prompt and reports the failure.
            new PDFConverter.Views.PromptInfoWindow(Application.Current.Resources["LeastTwoFiles"].ToString())
            { Owner = Application.Current.MainWindow, }.ShowDialog();
            BelviLixAnalyTool.SendEveryTasks(name, ConfirmEventLocation(), actionType, "Failed", null, CurrentList.First(), "文件小于2个");
          
        }



        /// <summary>
        /// Merges the given tasks into one PDF when IsMultipleIntoOne is set; otherwise it only
        /// reaches the trailing limit-toast check. The result tuple's Item1 is the success flag and
        /// Item2 is the failure text sent with the analytics event.
        /// </summary>
        public async Task MargeFileActionAsync(ObservableCollection<PDFConverter.Models.ConvertTaskModel> list)
        {
            string eventName = "PDF_Merge";
            string eventLocation = ConfirmEventLocation();
            string eventActionType = "Merge";
            if (IsMultipleIntoOne)
            {
                // Guards against being called with fewer than two entries, since merging needs at
                // least two inputs. Nothing is written in that case.
                if (list.Count < 2)
                {
                    new PDFConverter.Views.PromptInfoWindow(Application.Current.Resources["LeastTwoFiles"].ToString())
                    { Owner = Application.Current.MainWindow, }.ShowDialog();
                    logger.Debug("文件数量小于2不执行");
                   
                    BelviLixAnalyTool.SendEveryTasks(eventName, eventLocation, eventActionType, "Failed", null, CurrentList.First(), "文件小于2个");

                }
                else
                {
                    logger.Debug("文件数量正常");
                    PDFConverter.LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "3");
                    //保存到的文件夹路径 默认保存到第一个文件夹路径
                    string saveDirPath = Path.GetDirectoryName(list[0].SourcePath);
                    logger.Debug("文件保存位置：" + saveDirPath);
                    //如果不保存到原文件夹 获取自定义文件夹路径
                    if (!IsOutputOriginalPath)
                    {
                        // With the original-path option off, the user's custom output folder
                        // replaces the first file's folder.
                        saveDirPath = OutputCustomPath;
                        logger.Debug("选择了原路径为保存位置：" + saveDirPath);

                    }
                    // The output name joins the localized "Merged" resource and the current time,
                    // so repeated merges into the same folder usually get different names.
                    var pdfPath = Path.Combine(saveDirPath, string.Format("{0}_{1:yyyyMMdd hhmmss}.pdf", Application.Current.Resources["Merged"], DateTime.Now));
                    logger.Debug("文件路径拼接：" + pdfPath);
                    logger.Debug("开始文件合并");
                    // The list is copied to a List in its current order before the await, so later
                    // edits to the observable list do not change which files are merged.
                    var result = await PDFMergeHelp.MergePDF(list.ToList(), pdfPath, PDFSize);
                    logger.Debug("文件合并结果：" + result.ToString());
                    if (result.Item1)
                    {
                        OpenSuccessInfoWindow();
                        // Opens Explorer with the new merged file selected.
                        Process.Start("Explorer.exe", "/select," + pdfPath);
                    }
                    else
                    {
                        MessageBox.Show("合并失败");
                        BelviLixAnalysisManager.TrackCustomEventReport(eventName, eventLocation, eventActionType, "Failed", result.Item2);
                    }
                }
            }

            // Non-VIP users who merged two or more files see the limit toast again after the
            // merge, whatever the merge result was.
            if (!SettingService.Instance.IsVip&&list.Count>=2)
            {
                await LimitToastHelp.ShowLimitToastAsync(eventName, ConvertType.PDFMerge);
            }
        }

        /// <summary>
        /// Handles files dropped while running elevated. It records the drop, keeps only paths that
        /// exist and end in ".pdf" (compared case-insensitively), and turns each one into a task.
        /// </summary>
        public async void UACDragDropAddFile(string[] dropFilePaths)
        {
            string bossEventName = "PDF_Operation";
            string bossEventLocation = ConfirmEventLocation();
            string bossActionType = "Add_File_DragDrop";
       
            BelviLixAnalysisManager.TrackCustomEventReport(bossEventName, bossEventLocation, bossActionType);
           
            string eventName = "PDF_Merge";
            string eventActionType = "Add_File_DragDrop";
           
            var addFiles = dropFilePaths.Where(x => x != null && File.Exists(x) && Path.GetExtension(x).ToLower() == ".pdf").ToArray();  //监测是否存在pdf文件
            // The "Finish" event and step 1 are reported only when at least one usable PDF was
            // dropped.
            if (addFiles.Count() > 0)
            {
                BelviLixAnalysisManager.TrackCustomEventReport($"{eventName}", "", $"{eventActionType}", "Finish");
                LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "1");
            }
            foreach (string filpath in addFiles)
            {
                var fileInfo = new FileInfo((string)filpath);
                GenerateNewTask(fileInfo);
            }
        }

        /// <summary>
        /// Moves the clicked row up one place. The container index from the ListBox is used
        /// directly as the PdfList index, which relies on the ListBox showing PdfList in the same
        /// order. Example: index 2 is removed and reinserted at 1, swapping it with the row above.
        /// The first row is left as is.
        /// </summary>
        private void MoveUp(ListBoxItem item)
        {
            var listbox = TreeHelper.FindParent<ListBox>(item);
            if (listbox != null && item != null)
            {
                var index = listbox.ItemContainerGenerator.IndexFromContainer(item);
                if (index == 0)
                    return;
                var dataItem = PdfList[index];
                PdfList.RemoveAt(index);
                PdfList.Insert(index - 1, dataItem);
            }
        }

        /// <summary>
        /// Mirror of MoveUp: the item at index is reinserted at index + 1. The last row (index ==
        /// PdfList.Count - 1) is left as is.
        /// </summary>
        private void MoveDown(ListBoxItem item)
        {
            var listbox = TreeHelper.FindParent<ListBox>(item);
            if (listbox != null && item != null)
            {
                var index = listbox.ItemContainerGenerator.IndexFromContainer(item);
                if (index == PdfList.Count - 1)
                    return;
                var dataItem = PdfList[index];
                PdfList.RemoveAt(index);
                PdfList.Insert(index + 1, dataItem);
            }
        }

        /// <summary>
        /// Opens the page-selection dialog for one row. It returns early if the source file no
        /// longer exists on disk. The chosen pages are stored on the model only when the dialog
        /// returns true, so cancelling keeps the previous selection.
        /// </summary>
        private void TaskSetting(ListBoxItem item)
        {
            var listbox = TreeHelper.FindParent<ListBox>(item);
            if (listbox != null && item != null)
            {
                var index = listbox.ItemContainerGenerator.IndexFromContainer(item);
                var model = PdfList[index] as PdfMergeTaskModel;
                if (!File.Exists(model.SourcePath))
                {
                    return;
                }
                var page = new PdfPageSelectionWindow(model);
                page.ShowDialog();
                if (page.DialogResult == true)
                {
                    model.SelectPageModel = page.GetSelectPage();
                }
            }
        }

        /// <summary>
        /// Opens a multi-select PDF file dialog and reports Begin, then Finish or Cancel. Each
        /// chosen file becomes a task through GenerateNewTask.
        /// </summary>
        protected override async void AddFileMethodAsync(PDFConverter.Enums.AddFileBehaviorEnum AddFileBehavior)
        {
            string eventName = "PDF_Merge";
            string eventActionType = "Add_File_Select";
            BelviLixAnalysisManager.TrackCustomEventReport($"{eventName}", "", $"{eventActionType}", "Begin");
            PDFConverter.LimitToast.BelviLixAnalyTool.SendNewReportStepName(ShowConvertType, "1");
            OpenFileDialog dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "(*.pdf)|*.pdf"
            };

            bool? result = dialog.ShowDialog();
            if (result != null && result==true)
            {
                BelviLixAnalysisManager.TrackCustomEventReport($"{eventName}", "", $"{eventActionType}", "Finish");
            }
            if (result == true)
            {
                foreach (string filpath in dialog.FileNames)
                {
                    var fileInfo = new FileInfo(filpath);
                    GenerateNewTask(fileInfo);
                }
            }
            else
            {
                BelviLixAnalysisManager.TrackCustomEventReport($"{eventName}", "", $"{eventActionType}", "Cancel");
            }
        }

        /// <summary>
        /// Ignores a null model, and skips models that CheckTaskExistState reports as already
        /// present. IsDisplayGuidance is raised in every non-null case, because the guidance view
        /// depends on whether the list is empty.
        /// </summary>
        protected override void AddGeneratedTask(PDFConverter.Models.ConvertTaskModel taskModel)
        {
            if (taskModel == null)
                return;
            if (!CheckTaskExistState(PdfList.ToList(), taskModel))
            {
                this.PdfList.Add(taskModel);
            }
            OnPropertyChanged("IsDisplayGuidance");

        }

        /// <summary>
        /// Runs after the base class finishes all per-file tasks. It reports the success rate as
        /// text in a dictionary and, for non-VIP users, shows the limit toast through the UI
        /// dispatcher, since the toast is a WPF element.
        /// </summary>
        protected override void AllConvertTaskCompleted(float successRate)
        {
            BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "3");
            var location = ConfirmEventLocation();
            string eventName = "PDF_Merge";
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("成功率", successRate.ToString());
            BelviLixAnalyTool.SendTransRateReporty("Conversion_Success_Rate", location, eventName, dictionary);
         

            if (!SettingService.Instance.IsVip)
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LimitToastHelp.ShowLimitToastAsync(eventName, ConvertType.PDFMerge);
                });


        }

        /// <summary>
        /// Clicking the tab opens the add-file flow only while the list is empty. Every other
        /// trigger, or a tab click on an empty list, is allowed.
        /// </summary>
        protected override bool CanAddFileMethod(PDFConverter.Enums.AddFileBehaviorEnum AddFileBehavior)
        {
            if (PDFConverter.Enums.AddFileBehaviorEnum.ClickTabItem == AddFileBehavior
                  && CurrentList.Count > 0)
            {
                return false;
            }
            return true;
        }

        protected override string ConfirmEventLocation()
        {
            return "PDF_Merge";
        }

        /// <summary>
        /// This page reports an empty action type for feature-switch events.
        /// </summary>
        protected override string ConfirmFunSwitchEventActionType()
        {
            return "";
        }

        protected override void ConvertTaskFailed(PDFConverter.Models.ConvertTaskModel convertTaskModel)
        {
            string bossEventName = "PDF_Merge";
            var name = ConfirmEventLocation();
            string actonType = "Merge";
            BelviLixAnalysisManager.TrackCustomEventReport(bossEventName,name, actonType, "Failed", convertTaskModel.ExecuteFailedReason);

        }

        /// <summary>
        /// Reports a successful per-file conversion to analytics.
        /// </summary>
        protected override void ConvertTaskSucceed(PDFConverter.Models.ConvertTaskModel convertTaskModel)
        {
    
            string eventName = "PDF_Merge";
            var name = ConfirmEventLocation();
            string actonType = "Merge";
            BelviLixAnalysisManager.TrackCustomEventReport(eventName,name, actonType, "Finish");
            if (!SettingService.Instance.IsVip && convertTaskModel.TempFilePath != null && !convertTaskModel.SourcePath.Equals(convertTaskModel.TempFilePath))
            {
                try
                {
                    File.Delete(convertTaskModel.SourcePath);
                }
                catch (Exception)
                {
                    
                }
            }

           

        }

        /// <summary>
        /// Builds the task type this page works with, keeping both the original path and the
        /// decrypted working path. TaskSetting casts list entries back to PdfMergeTaskModel.
        /// </summary>
        protected override PDFConverter.Models.ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            return new PdfMergeTaskModel(fileInfo.FullName, decryptFilePath)
            {
                ConvertType = PDFConverter.Enums.ConvertType.PDFMerge,
            };
        }

        /// <summary>
        /// Handles a normal WPF file drop. It uses the same filtering and reporting as
        /// UACDragDropAddFile: only existing paths ending in ".pdf", matched case-insensitively,
        /// are kept.
        /// </summary>
        protected override async void FileDropMethod(DragEventArgs e)
        {
            //监测是否存在pdf文件
            string eventName = "PDF_Merge";
            string eventActionType = "Add_File_DragDrop";
            var files = ((string[])e.Data.GetData(DataFormats.FileDrop)).Where(x => x != null && File.Exists(x) && Path.GetExtension(x).ToLower() == ".pdf")
                   .ToList();
            if (files.Count() > 0)
            {
                BelviLixAnalysisManager.TrackCustomEventReport(eventName, "", eventActionType, "Finish");
                LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "1");
            }
            foreach (var filpath in files)
            {
                var fileInfo = new FileInfo((string)filpath);
                GenerateNewTask(fileInfo);
            }
        }

        /// <summary>
        /// Name of the base class's keep-alive worker thread for this page.
        /// </summary>
        protected override string KeepAliveThreadName()
        {
            return "PDFMergeThread";
        }

        /// <summary>
        /// Adds the files the app was launched with from the context menu. The Finish event is sent
        /// once before the check and once more when files exist. After the files are added,
        /// App.ClearExeAction is called.
        /// </summary>
        protected override async void RightKeyMethod(PDFConverter.Enums.ConvertType p)
        {
            string eventName = "PDF_Merge";
            string eventActionType = "Add_File_Right_Click_Menu";
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, "", eventActionType, "Finish");
            PDFConverter.LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "1");
            if (App.AssociateFiles.Length > 0)
            {
                //埋点
                BelviLixAnalysisManager.TrackCustomEventReport(eventName, "", eventActionType, "Finish");
                foreach (string path in App.AssociateFiles)
                {
                    var fileInfo = new FileInfo(path);
                    GenerateNewTask(fileInfo);
                }
                App.ClearExeAction();
            }
        }

        /// <summary>
        /// In merge-into-one mode, "start all" reports Begin with the first entry and merges every
        /// selected entry into one file. Otherwise it reports Begin for the whole list and runs the
        /// base per-file conversion.
        /// </summary>
        protected override void StartAllConvert()
        {
            string name = "PDF_Merge";
            string location = ConfirmEventLocation();
            string actiomType = "Merge";
            PDFConverter.LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "2");
            logger.Debug("开始转换");
            if (IsMultipleIntoOne)
            {
                logger.Debug("开始多文件转换");
                BelviLixAnalyTool.SendEveryTasks(name, location, actiomType, "Begin", null, CurrentList.First());
                MergePdf(null, true);
            }
            else
            {
                logger.Debug("单个文件转换");
                BelviLixAnalyTool.SendEveryTasks(name, location, actiomType, "Begin", CurrentList);
                base.StartAllConvert();
            }

        }

        /// <summary>
        /// Starting one row in merge mode requires that row to be selected. Even then, MergePdf
        /// merges every selected row, not only this one.
        /// </summary>
        protected override void StartConvert(PDFConverter.Models.ConvertTaskModel taskModel)
        {
            string name = "PDF_Merge";
            string location = ConfirmEventLocation();
            string actionType = "Merge";
            BelviLixAnalyTool.SendEveryTasks(name, location, actionType, "Begin", null, taskModel);
            if (IsMultipleIntoOne)
            {
                if (!taskModel.Selected)
                {
                    new PDFConverter.Views.PromptInfoWindow("选择合并的文件未勾选")
                    { Owner = Application.Current.MainWindow, }.ShowDialog();
                    return;
                }
                PDFConverter.LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "2");
                MergePdf(taskModel, false);
            }
            else
            {
                PDFConverter.LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFMerge, "2");
                base.StartConvert(taskModel);
            }
        }

        /// <summary>
        /// Reports a new Begin event, then retries through the base class.
        /// </summary>
        protected override void Retry(PDFConverter.Models.ConvertTaskModel taskModel)
        {
            string name = "PDF_Merge";
            string location = ConfirmEventLocation();
            string actionType = "Merge";
            BelviLixAnalyTool.SendEveryTasks(name, location, actionType, "Begin", null, taskModel);
            base.Retry(taskModel);
        }
    }
}
