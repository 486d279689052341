/*
 * Opens a double-clicked file. PDF files go straight to the PDF editor view model, while OFD and
 * CAJ files are queued, converted to PDF by a ConvertAPIBase task that a subclass supplies, and
 * the result is then opened in the editor. Conversion starts from the Loaded event of a modal
 * progress window whose DataContext is this object, so FileName, Progress and PrgressTips feed
 * that window. The task's progress, completion and failure events update those values, and the
 * editor's finish callback closes the window and detaches the task. Each step also sends a
 * File_Preview analytics event tagged with a location derived from the file extension.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommonLibrary.Macro;
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.LimitToast;
using PDFConverter.Services;
using PDFConverter.Tool;
using PDFConverter.Tool.Utils;
using PDFConverter.Utils;
using PDFConverter.ViewModels;
using PDFConverter.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Windows;

namespace PDFConverter.Models.Progress
{
    public class ProgressViewModelBase : ObservableObject
    {
        private string fileName;
        private string sourcePath;
        private string targetPath;
        private double progress;
        private string prgressTips = "转换中，请稍后...";
        /// <summary>
        /// True while OpenFileTaskQueue is draining fileQueue, so further OFD or CAJ requests are
        /// only appended.
        /// </summary>
        private bool isProcessing;

        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }


        public string SourcePath
        {
            get => sourcePath;
            set
            {
                sourcePath = value;
                OnPropertyChanged(nameof(SourcePath));
            }
        }
        public string TargetPath
        {
            get => targetPath;
            set
            {
                targetPath = value;
                OnPropertyChanged(nameof(TargetPath));
            }
        }

        public double Progress
        {
            get => progress;
            set
            {
                progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        public string PrgressTips
        {
            get => prgressTips;
            set
            {
                prgressTips = value;
                OnPropertyChanged(nameof(PrgressTips));
            }
        }

        /// <summary>
        /// The conversion task currently attached; its three events are subscribed when the window
        /// loads and removed by Reset, CancelProcessingTaskIfExist or CloseProgressWindow.
        /// </summary>
        private ConvertAPIBase ConvertAPI { get; set; }
        /// <summary>
        /// Non-null while the progress dialog is open; ShowProgressWindow checks it to avoid
        /// opening a second dialog.
        /// </summary>
        private ConvertProgressWindow ProgressWindow { get; set; }
        private List<string>
            fileQueue = new List<string>();

        public RelayCommand<string> ProcessOpenFileCmd { get; set; }
        public RelayCommand CloseProgressWindowCmd { get; set; }
        public ProgressViewModelBase()
        {
            this.ProcessOpenFileCmd = new RelayCommand<string>(this.ProcessOpenFile, this.CanProcessOpenFile);
            this.CloseProgressWindowCmd = new RelayCommand(CloseProgressWindow);
        }

        private bool CanProcessOpenFile(string filePath)
        {
            return true;
        }

        private void ProcessOpenFile(string filePath)
        {
            // Null or empty paths are ignored without analytics; a missing file shows a prompt and
            // also returns before the analytics below.
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            if (!File.Exists(filePath))
            {
                CommonMessageBox.Show("文件不存在", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                return;
            }
            SourcePath = filePath;
            // Lower-cased so ".PDF" and ".pdf" take the same branch; other extensions do nothing
            // here but still send the analytics below.
            var fileExtension = Path.GetExtension(SourcePath).ToLower();
            switch (fileExtension)
            {
                case ".pdf":
                    SourcePath = filePath;
                    FileName = Path.GetFileName(filePath);
                    OpenFileInPDFEditor(filePath, false);
                    break;
                case ".ofd":
                case ".caj":
                    // OFD and CAJ files need converting first, so they are queued and the drain
                    // loop is started only if it is not already running.
                    fileQueue.Add(filePath);
                    if (!isProcessing)
                    {
                        OpenFileTaskQueue();
                    }
                    break;
                default:
                    break;
            }
            var eventLocation = ConfirmEventLocation();
            BelviLixAnalysisManager.TrackCustomEventReport("File_Preview", eventLocation, "Double_Click_to_Open", "Begin", "");
            BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "1");
        }

        /// <summary>
        /// This async void method has no await, so it runs synchronously on the caller's thread
        /// until the queue is empty.
        /// </summary>
        private async void OpenFileTaskQueue()
        {
            isProcessing = true;

            // Each pass takes the oldest path, makes it the current SourcePath and FileName,
            // removes it, then requests the progress window; the count is rechecked inside the
            // lock before the first item is read.
            while (fileQueue.Count > 0)
            {
                lock (fileQueue)
                {
                    if (fileQueue.Count == 0)
                    {
                        break;
                    }
                    var filePath = fileQueue[0];
                    SourcePath = filePath;
                    FileName = Path.GetFileName(filePath);
                    fileQueue.RemoveAt(0);
                }
                ConvertWithProgress();
            }
            isProcessing = false;
        }

        /// <summary>
        /// Detaches this object from the current task and zeroes progress without cancelling the
        /// task; the editor's finish action calls it after the file has been handed over.
        /// </summary>
        private void Reset()
        {
            if (ConvertAPI != null)
            {
                ConvertAPI.OnConvertProcessChanged -= OnConvertProcessChanged;
                ConvertAPI.OnConvertCompleted -= OnConvertCompleted;
                ConvertAPI.OnConvertFailed -= OnConvertFailed;
            }
            this.Progress = 0;
            ConvertAPI = null;
        }


        private void CancelProcessingTaskIfExist()
        {
            if (ConvertAPI != null)
            {
                // Handlers are removed before Cancel so no progress or failure callbacks from the
                // cancelled task reach this view model.
                ConvertAPI.OnConvertProcessChanged -= OnConvertProcessChanged;
                ConvertAPI.OnConvertCompleted -= OnConvertCompleted;
                ConvertAPI.OnConvertFailed -= OnConvertFailed;
                ConvertAPI.Cancel();
                var strEvent = "File_Preview";
                var location = ConfirmEventLocation();
                var doubleChoose = "Double_Click_to_Open";
                BelviLixAnalysisManager.TrackCustomEventReport(strEvent, location, doubleChoose, "Cancel", "");

            }
            this.Progress = 0;
            ConvertAPI = null;
        }
        private void OpenFileInPDFEditor(string filePath, bool needVip)
        {
            // Closes the progress dialog, detaches the task and reports the Finish event; it is
            // handed to the editor below as its finish action.
            Action finishAction = () =>
            {
                CloseProgressWindow();
                Reset();
                var strEvent = "File_Preview";
                var location = ConfirmEventLocation();
                var doubleChoose = "Double_Click_to_Open";
                BelviLixAnalysisManager.TrackCustomEventReport(strEvent, location, doubleChoose, "Finish", "");
            };
            try
            {
                // The editor reads its inputs from named parameters: the file path, the needVip
                // flag (false for a PDF opened directly, true for a converted file), and the
                // finish action.
                var arg = new RelayCommandArg();
                arg.Paremeters.Add("kFilePath", filePath);
                arg.Paremeters.Add("kNeedVIP", needVip);
                arg.Paremeters.Add("kFinishAction", (Action)(() =>
                {
                    finishAction();
                }));

                ViewModelLocator.Instance.PDFEditorVM.OpenFileMethod(arg);
            }
            catch (Exception ex)
            {
                // On any exception the dialog is closed and a failure prompt shown, both through
                // the UI dispatcher.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    CloseProgressWindow();
                    CommonMessageBox.Show("文件打开失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
                });
            }
        }

        private void ConvertWithProgress()
        {
            ShowProgressWindow();
        }

        /// <summary>
        /// Subclasses must override this to return the conversion task for the current SourcePath;
        /// the base throws NotSupportedException, which ProgressWindow_Loaded catches and reports.
        /// </summary>
        internal virtual ConvertAPIBase GenerateConvertTask()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Builds the OFD-to-PDF request for the current SourcePath; FileNameWithoutExtension
        /// strips the extension, e.g. "a.ofd" gives "a". The prefix increment advances
        /// Macros.TaskIdIterator and uses the new value, so each built argument gets the next id.
        /// </summary>
        internal PDFConvertArg GetPDFConvertArg()
        {
            var fileName = Path.GetFileNameWithoutExtension(SourcePath);
            var typeName = GetArgType();
            var extensions = "pdf";
            var outputPath = GetOutputPath();
            var pdfArg = new PDFConvertArg
            {
                FileNameWithoutExtension = fileName,
                FileFullPath = SourcePath,
                ConvertURL = "http://doc2pdf.market.alicloudapi.com/v1/convert",
                TaskID = ++Macros.TaskIdIterator,
                Arg_Type = typeName,
                SavePath = outputPath,
                OutPutExtension = extensions.TrimStart('.'),
                ConvertType = ConvertType.OFD2PDF
            };
            return pdfArg;
        }

        /// <summary>
        /// Same as GetPDFConvertArg except that ConvertType is CAJ2PDF; both need SourcePath set
        /// first.
        /// </summary>
        internal PDFConvertArg GetPDFConvertArgByCaj()
        {
            var fileName = Path.GetFileNameWithoutExtension(SourcePath);
            var typeName = GetArgType();
            var extensions = "pdf";
            var outputPath = GetOutputPath();
            var pdfArg = new PDFConvertArg
            {
                FileNameWithoutExtension = fileName,
                FileFullPath = SourcePath,
                ConvertURL = "http://doc2pdf.market.alicloudapi.com/v1/convert",
                TaskID = ++Macros.TaskIdIterator,
                Arg_Type = typeName,
                SavePath = outputPath,
                OutPutExtension = extensions.TrimStart('.'),
                ConvertType = ConvertType.CAJ2PDF
            };
            return pdfArg;
        }

        private string GetOutputPath()
        {
            // Resolves the ProcessedFiles directory, creating it when needed, and returns its path
            // as the save location.
            var fullpath = PathUtils.CreateFileDirectoryIfNeed("ProcessedFiles");
            return fullpath;
        }

        /// <summary>
        /// Copied into PrgressTips once the task starts; subclasses may override it.
        /// </summary>
        internal virtual string GetProgressTips()
        {
            return "文件加载中，请稍后...";
        }

        /// <summary>
        /// 子类集成
        /// </summary>
        /// <returns></returns>
        protected virtual string GetArgType()
        {
            throw new NotSupportedException();
        }

        private void ShowProgressWindow()
        {
            // The dialog is created and shown on the UI thread; if one is already open, the
            // request is dropped.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (ProgressWindow == null)
                {
                    ProgressWindow = new ConvertProgressWindow();
                    ProgressWindow.Topmost = true;

                    ProgressWindow.DataContext = this;
                    // Loaded is subscribed before ShowDialog because ShowDialog blocks until the
                    // dialog closes, and conversion starts from that event.
                    ProgressWindow.Loaded += ProgressWindow_Loaded;

                    ProgressWindow.ShowDialog();
                }
            });
        }

        private void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The task is created and its events attached before Convert, so no early progress
                // or completion event is missed. Any exception, including the base
                // NotSupportedException, is sent to analytics and ReportException instead of
                // propagating.
                ConvertAPI = GenerateConvertTask();

                ConvertAPI.OnConvertProcessChanged += OnConvertProcessChanged;
                ConvertAPI.OnConvertCompleted += OnConvertCompleted;
                ConvertAPI.OnConvertFailed += OnConvertFailed;
                PrgressTips = GetProgressTips();
                ConvertAPI.Convert();

            }
            catch (Exception ee)
            {
                BelviLixAnalysisManager.TrackCustomEventReport("DoubleClickOpenFileFail", "双击文件", "Convetn", ee.Message, "");
                BelviLixAnalysisManager.ReportException(ee);
            }
        }

        private void CloseProgressWindow()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    if (ProgressWindow != null)
                    {
                        // The finally block closes and clears the dialog even if detaching the
                        // handlers throws, since the empty catch swallows it.
                        ConvertAPI.OnConvertProcessChanged -= OnConvertProcessChanged;
                        ConvertAPI.OnConvertCompleted -= OnConvertCompleted;
                        ConvertAPI.OnConvertFailed -= OnConvertFailed;

                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    ProgressWindow?.Close();
                    ProgressWindow = null;
                }
            });
        }

        private string ConfirmEventLocation()
        {
            // Returns null when there is no source path and an empty string for any other
            // extension; the comparison is case-sensitive, so ".PDF" also gives an empty string.
            if (string.IsNullOrEmpty(SourcePath))
            {
                return null;
            }
            var location = string.Empty;
            var fileExtension = Path.GetExtension(SourcePath);
            switch (fileExtension)
            {
                case ".pdf":
                    location = "PDF_Preview";
                    break;
                case ".ofd":
                    location = "OFD_Preview";

                    break;
                case ".caj":
                    location = "CAJ_Preview";
                    break;
            }
            return location;
        }

        protected virtual void OnConvertProcessChanged(int id, float process)
        {
            // The float progress is widened to double for the bound Progress.
            Progress = process;
        }

        /// <summary>
        /// Forces progress to 100 and swaps the tip text, then opens the converted file in the
        /// editor on the UI thread with needVip true; the editor's finish action later closes the
        /// dialog.
        /// </summary>
        protected virtual void OnConvertCompleted(int id, string targetPath)
        {
            this.TargetPath = targetPath;
            Progress = 100;
            PrgressTips = "正在打开,请稍后...";
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                OpenFileInPDFEditor(TargetPath, true);
            });
        }

        protected virtual void OnConvertFailed(int id, string failedReason)
        {
            // Closes the dialog, reports the Failed event and shows a failure prompt, all through
            // the UI dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                CloseProgressWindow();
                var strEvent = "File_Preview";
                var location = ConfirmEventLocation();
                var doubleChoose = "Double_Click_to_Open";
                BelviLixAnalysisManager.TrackCustomEventReport(strEvent, location, doubleChoose, "Failed", "");
                CommonMessageBox.Show("文件打开失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "");
            });
        }
    }
}
