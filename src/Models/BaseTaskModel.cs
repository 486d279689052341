/*
 * Abstract base for one file-processing task shown in a bindable list. The constructor validates
 * the source path, takes the next id from the shared Macros.TaskIdIterator counter and calls
 * LoadFile, which marks the task Loaded and Prepared and reads the file's name and size. Setters
 * raise change notifications, and the LoadState and ExecuteState setters also copy their value
 * into the shared DisplayStatus object. Derived classes supply LoadAttributes, Execute and
 * ReprepareIfNeed, the Can... checks gate what the UI may do, and the open and save helpers act on
 * TargetPath.
 */
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.Qiniu;
using PDFConverter.Services;
using PDFConverter.Utils;
using PDFConverter.Views.ToolView;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Views;
using System.Windows;
using Torlavex.AppBase;
using Torlavex.AppBase.Common;
using CommonLibrary.Models;
using PDFConverter.Resources;
using System.Net.Http;
using CloudApi;
using PDFConverter.ViewModels;
using Torlavex.Models.Response.ToolJson;
using Torlavex.Features.Payment;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm;
using CommonLibrary.Macro;

namespace PDFConverter.Models
{
    public abstract class BaseTaskModel : ObservableObject
    {
        /// <summary>
        /// Backing field for TaskId; the private setter, called once from the constructor, is its
        /// only writer.
        /// </summary>
        int taskId = 0;
        public BaseTaskModel(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath)) throw new ArgumentNullException(sourcePath);
            this.SourcePath = sourcePath;
            // Pre-increment, so a counter at 5 gives this task id 6 and leaves the counter at 6.
            this.TaskId = ++Macros.TaskIdIterator;
            // LoadFile is virtual and runs from the base constructor, so an override executes
            // before the derived class's constructor body and sees only that class's field
            // initializers.
            LoadFile();
        }
        #region Task相关
        /// <summary>
        /// 标识
        /// </summary>
        public int TaskId
        {
            get => taskId;
            private set
            {
                taskId = value;
            }
        }
        #endregion

        #region 属性绑定相关

        /// <summary>
        /// 任务属性-文件名
        /// </summary>
        string fileName;
        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value; OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Default page selection; the setter maps null or whitespace back to this value.
        /// </summary>
        string selectPageToConvert = "全部";

        public string SelectPageToConvert
        {
            get => selectPageToConvert;
            set
            {
                // Blank input falls back to the default, so clearing the field never stores an
                // empty selection.
                if (string.IsNullOrWhiteSpace(value)) value = "全部";
                // Only a real change notifies and calls ReprepareIfNeed, so assigning the same
                // value again causes no repreparation.
                if (value != selectPageToConvert)
                {
                    selectPageToConvert = value;
                    OnPropertyChanged("SelectPageToConvert");
                    ReprepareIfNeed();
                }
            }
        }
        /// <summary>
        /// 任务属性-文件大小
        /// </summary>
        long fileSize;
        public long FileSize
        {
            get => fileSize;
            set { fileSize = value; OnPropertyChanged("FileSize"); }
        }

        bool selected = true;

        public bool Selected
        {
            get => selected;
            set { selected = value; OnPropertyChanged("Selected"); }
        }

        /// <summary>
        /// 任务属性-错误文本
        /// </summary>
        string loadErrorText;
        public string LoadErrorText
        {
            get => loadErrorText;
            set { loadErrorText = value; OnPropertyChanged("LoadErrorText"); }
        }

        /// <summary>
        /// 任务属性-文件转换的错误文本
        /// </summary>
        string transErrorText;
        public string TransErrorText
        {
            get => transErrorText;
            set { transErrorText = value; OnPropertyChanged("TransErrorText"); }
        }

        /// <summary>
        /// 任务属性-总页面数
        /// </summary>
        int totalPage;
        public int TotalPage
        {
            get => totalPage;
            set { totalPage = value; OnPropertyChanged("TotalPage"); }
        }



        /// <summary>
        /// 任务属性-任务目标文件(格式化后文件路径)
        /// </summary>
        string sourcePath;
        public string SourcePath
        {
            get => sourcePath;
            set { sourcePath = value; OnPropertyChanged("SourcePath"); }
        }

        /// <summary>
        /// 任务属性-任务目标文件
        /// </summary>
        string targetPath;
        public string TargetPath
        {
            get => targetPath;
            set { targetPath = value; OnPropertyChanged("TargetPath"); }
        }

        #endregion

        #region 附属属性绑定
        LoadState loadState = LoadState.None;
        public LoadState LoadState
        {
            get => loadState;
            set
            {
                loadState = value;
                OnPropertyChanged("LoadState");
                // DisplayStatus is one shared object that raises no events, so its field is
                // updated and then a change is raised for the whole DisplayStatus property to make
                // bindings reread it.
                DisplayStatus.LoadState = value;
                OnPropertyChanged("DisplayStatus");
            }
        }

        string loadFailedReason = string.Empty;
        public string LoadFailedReason
        {
            get => loadFailedReason;
            set { loadFailedReason = value; OnPropertyChanged("LoadFailedReason"); }
        }

        ExecuteState executeState = ExecuteState.None;
        public ExecuteState ExecuteState
        {
            get => executeState;
            set
            {
                executeState = value;
                OnPropertyChanged("ExecuteState");
                // Same mirroring as LoadState, keeping DisplayStatus in step with the execute
                // state.
                DisplayStatus.ExecuteState = value;
                OnPropertyChanged("DisplayStatus");
            }
        }

        string executeFailedReason = string.Empty;
        public string ExecuteFailedReason
        {
            get => executeFailedReason;
            set { executeFailedReason = value; OnPropertyChanged("ExecuteFailedReason"); }
        }

        /// <summary>
        /// Created once and never replaced; only its two properties change, through the state
        /// setters.
        /// </summary>
        DisplayStatus displayStatus = new DisplayStatus(LoadState.None, ExecuteState.None);
        public DisplayStatus DisplayStatus => displayStatus;
        #endregion

        float executeProgress = 0f;
        /// <summary>
        /// 进度条
        /// </summary>
        public float ExecuteProgress
        {
            get => executeProgress;
            set
            {
                // Clamped to 0..1, e.g. 1.3 is stored as 1 and -0.2 as 0.
                if (value > 1f) value = 1f;
                if (value < 0f) value = 0f;
                executeProgress = value;
                OnPropertyChanged("ExecuteProgress");
                // ExecuteProgressFormat derives from this value, so it is notified too; it
                // multiplies by 100 and rounds to a whole number, so 0.456 shows as 46.
                OnPropertyChanged("ExecuteProgressFormat");
            }
        }

        /// <summary>
        /// 进度百分比
        /// </summary>
        public string ExecuteProgressFormat => (ExecuteProgress * 100f).ToString("0");

        CommonLibrary.Models.Range range = new CommonLibrary.Models.Range(0, 1);
        /// <summary>
        /// 范围值
        /// </summary>
        public CommonLibrary.Models.Range Range
        {
            get => range;
            set { range = value; OnPropertyChanged("Range"); }
        }

        #region Task相关
        /// <summary>
        /// 操作方法
        /// </summary>
        public Task ConvertTask { get; private set; }
        /// <summary>
        /// 操作方法终止装置
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }
        #endregion

        /// <summary>
        /// 临时文件路径
        /// </summary>
        string tempFilePath;
        public string TempFilePath
        {
            get => tempFilePath; set
            {
                tempFilePath = value;
                OnPropertyChanged(nameof(TempFilePath));
            }
        }

        #region 任务状态判断

        /// <summary>
        /// Startable only when the source file still exists on disk and the task is Prepared;
        /// Waiting, Executing or Failed tasks return false.
        /// </summary>
        internal virtual bool CanBeStarted()
        {
            if (!CheckFileExist(SourcePath)) return false;
            if (executeState == ExecuteState.Prepared) return true; ;
            return false;
        }

        /// <summary>
        /// Retry is offered only for a Failed task whose source file still exists.
        /// </summary>
        internal virtual bool CanBeRetried()
        {
            if (!CheckFileExist(SourcePath)) return false;
            if (ExecuteState == ExecuteState.Failed) return true; ;
            return false;
        }


        /// <summary>
        /// Deletion is blocked only while loading or executing; every other state allows it.
        /// </summary>
        internal virtual bool CanBeDeleted()
        {
            if (LoadState == LoadState.Loading ||
                ExecuteState == ExecuteState.Executing)
                return false;
            return true;
        }

        /// <summary>
        /// Always true here; the directory and rating checks reuse this answer unless a derived
        /// class overrides them.
        /// </summary>
        internal virtual bool CanBeOpened()
        {
            return true;
        }

        internal virtual bool CanBeOpenedDirectory()
        {
            return CanBeOpened();
        }
        internal virtual bool CanBeRated()
        {
            return CanBeOpened();
        }

        /// <summary>
        /// False for null, empty or missing paths; a path naming a directory is also false, because
        /// File.Exists checks files only.
        /// </summary>
        protected bool CheckFileExist(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return false;

            if (File.Exists(filePath) == false) return false;

            return true;

        }

        /// <summary>
        /// Directory counterpart of CheckFileExist: a path naming a file returns false.
        /// </summary>
        protected bool CheckDirectoryExist(string directory)
        {
            if (string.IsNullOrEmpty(directory)) return false;

            if (Directory.Exists(directory) == false) return false;

            return true;

        }

        #endregion


        #region 任务打开相关

        internal void OpenFile()
        {
            OpenFileInBorwser(TargetPath);
        }

        /// <summary>
        /// VIP users pick a folder, the target file is copied there and Explorer opens with the
        /// copy selected; other users get the purchase window instead, and their first VIP visit is
        /// recorded.
        /// </summary>
        internal void SaveFile()
        {
            if (SettingService.Instance.IsVip)
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
                folderBrowserDialog.ShowNewFolderButton = true;
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fileDarectory = folderBrowserDialog.SelectedPath;
                    // Keeps the target's file name and changes only the folder; the combined path
                    // goes through GetNewPathForDupes before the copy.
                    string fileName = System.IO.Path.GetFileName(TargetPath);
                    fileDarectory = System.IO.Path.Combine(fileDarectory, fileName);
                    fileDarectory = FileNameCheckHelper.GetNewPathForDupes(fileDarectory);
                    System.IO.File.Copy(TargetPath, fileDarectory);

                    // The /select, switch makes Explorer open the containing folder with this file
                    // highlighted.
                    Process.Start("Explorer", "/select," + fileDarectory);
                }

            }
            else
            {
                AppManager.Current.Payment.OpenGoodsWindow(null, null);
                SettingConfig.SaveFirstVisitVip();
            }

        }

        internal void OpenFileDirectory()
        {
            OpenFileDirectoryInBrowser(TargetPath);
        }

        /// <summary>
        /// Only the parent folder must exist; the file itself is not checked before Explorer is
        /// asked to select it.
        /// </summary>
        protected virtual void OpenFileDirectoryInBrowser(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath)) return;
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
            {
                CommonMessageBox.Show("打开失败！文件或文件夹不存在", CommonMessageBoxIcon.Prompt, "确定");
                return;
            }

            Process.Start("Explorer", "/select," + filePath);
        }

        /// <summary>
        /// Accepts a file or a folder path. PDFs open inside the app by setting the main view's
        /// SelectedIndex to 3 and handing the path to the PDF editor view model; anything else is
        /// shell-started with its associated program.
        /// </summary>
        protected virtual void OpenFileInBorwser(string filePath)
        {
            bool fileExist = CheckFileExist(filePath);
            bool dirExist = CheckDirectoryExist(filePath);
            if (!fileExist && !dirExist)
            {
                CommonMessageBox.Show("打开失败！文件或文件夹不存在", CommonMessageBoxIcon.Prompt, "确定");
                return;
            }

            // The existence check above ensures filePath is not null here, and the extension test
            // ignores case, so .PDF also goes to the editor.
            if (filePath.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                ViewModelLocator.Instance.Main.SelectedIndex = 3;
                ViewModelLocator.Instance.PDFEditorVM.OpenFile(filePath);
            }
            else
            {
                Process.Start(filePath);
            }
        }



        #endregion


        /// <summary>
        /// Marks the task Loaded and Prepared before checking the file, so a missing source still
        /// ends up Prepared; CanBeStarted rejects it later through its own existence check.
        /// FileSize is set only when the file exists; otherwise it keeps its old value, which is
        /// zero for a new task.
        /// </summary>
        internal virtual void LoadFile()
        {
            //进行数据设置
            LoadState = LoadState.Loaded;
            ExecuteState = ExecuteState.Prepared;

            var rtn = Path.GetFileName(sourcePath);
            FileName = rtn;
            if (!CheckFileExist(sourcePath)) return;
            FileInfo sourceFile = new FileInfo(sourcePath);
            long size = sourceFile.Length;
            FileSize = size;
        }

        /// <summary>
        /// Signals the token only when one exists; work stops only if the Execute implementation
        /// observes this CancellationTokenSource.
        /// </summary>
        internal virtual void Cancel()
        {
            if (CancellationTokenSource != null && !ConvertTask.IsCanceled)
            {
                CancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Moves the task to Waiting, which also updates DisplayStatus; a Waiting task fails
        /// CanBeStarted until it is Prepared again.
        /// </summary>
        internal virtual void Wait()
        {
            ExecuteState = ExecuteState.Waiting;
        }

        /// <summary>
        /// Implemented per task type to load its extra attributes.
        /// </summary>
        internal abstract void LoadAttributes();

        internal abstract void Execute();

        /// <summary>
        /// Called by the SelectPageToConvert setter after each real change of the page selection.
        /// </summary>
        internal abstract void ReprepareIfNeed();
    }
}
