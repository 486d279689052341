/*
 * Runs one file conversion job. Execute picks the input file, builds a PDFConvertArg and chooses a
 * converter by ConvertType, then feeds the converter's progress, completion and failure events
 * into the task state inherited from BaseTaskModel. Subclasses supply the output folder, extension
 * and argument type through three virtual methods that return null here, so Execute does nothing
 * useful on this class alone. Changes to the password, page selection or rotation, and a user
 * change while VIP, call ReprepareIfNeed, which discards the temporary file and returns a finished
 * task to Prepared. A file watcher started in the constructor marks the load as failed when the
 * source file is deleted, changed or renamed away, and Dispose detaches the converter and account
 * handlers and stops the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Torlavex.AppBase;
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Pdf.Wpf;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using PdfSharp.Pdf.IO;

namespace PDFConverter.Models
{
    /// <summary>
    /// Disposable because the account object holds a reference to this task through UserChanged
    /// until Dispose removes it, and because the task owns a file watcher.
    /// </summary>
    public class ConvertTaskModel : BaseTaskModel, IDisposable
    {
        public string Password
        {
            get { return password; }
            // Only a different value raises the notification and discards any prepared temporary
            // output.
            set
            {
                if (password != value)
                {
                    password = value;
                    OnPropertyChanged("Password");
                    ReprepareIfNeed();
                }
            }
        }
        public ConvertType ConvertType
        {
            get { return convertType; }
            // Unlike the other settings, this setter raises the notification on every assignment
            // and never calls ReprepareIfNeed.
            set
            {
                convertType = value;
                OnPropertyChanged("ConvertType");
            }
        }
        public SelectPageModel SelectPageModel
        {
            get { return selectPageModel; }
            set
            {
                // Compared by reference, so assigning a new SelectPageModel instance always counts
                // as a change even when its contents match.
                if (selectPageModel != value)
                {
                    selectPageModel = value;
                    OnPropertyChanged("SelectPageModel");
                    ReprepareIfNeed();
                }
            }
        }
        /// <summary>
        /// 所选pdf的每页的旋转角度集合
        /// </summary>
        public List<int> PdfPageRotateList
        {
            get { return pdfPageRotateList; }
            set
            {
                // A null list is ignored, leaving the previous rotations in place.
                if (value == null)
                {
                    return;
                }

                // isModify ends up true when the new list holds the same angles in the same order
                // as the current one, for example [0,90] against [0,90], and then nothing is
                // stored or raised; with no current list, any non-null value is taken.
                var isModify = false;
                if (pdfPageRotateList != null)
                    isModify =
                        value.SequenceEqual(
                            pdfPageRotateList);

                if (!isModify)
                {
                    pdfPageRotateList = value;
                    OnPropertyChanged("PdfPageRotateList");
                    ReprepareIfNeed();
                }
            }
        }
        /// <summary>
        /// 旋转的角度
        /// </summary>
        public int RotateAngle
        {
            get { return rotateAngle; }
            set
            {
                // Only a different angle stores, notifies and reprepares.
                if (!value.Equals(rotateAngle))
                {
                    rotateAngle = value;
                    OnPropertyChanged("RotateAngle");
                    ReprepareIfNeed();
                }
            }
        }
        /// <summary>
        /// 要显示的文件大小（字符格式）
        /// </summary>
        public string FileSizeDisplay
        {
            get { return fileSizeDisplay; }
            set
            {
                fileSizeDisplay = value;
                OnPropertyChanged("FileSizeDisplay");
            }
        }
        /// <summary>
        /// PDF解密后，存储的解密后的PDF
        /// </summary>
        public string DecryptFilePath
        {
            get { return decryptFilePath; }
            set
            {
                decryptFilePath = value;
                OnPropertyChanged("DecryptFilePath");
            }
        }
        /// <summary>
        /// Replaced by Execute with the converter chosen for the current ConvertType; Dispose
        /// unsubscribes from it and cancels it.
        /// </summary>
        private ConvertAPIBase Converter { get; set; }
        protected string APIUrl { get; set; }
        /// <summary>
        /// Always false; Account_UserChanged still raises its change so bindings re-read it.
        /// </summary>
        public bool IsEnablePreview => false;
        private bool _disposed;
        private string password;
        private ConvertType convertType;
        private SelectPageModel selectPageModel;
        private List<int> pdfPageRotateList;
        private int rotateAngle;
        private string fileSizeDisplay;
        private string decryptFilePath;
        /// <summary>
        /// Created by FileListenerMethod during construction and disposed together with the task.
        /// </summary>
        public FileListenerServer FileListener;

        /// <summary>
        /// The watcher on SourcePath and the account subscription both start here and stay active
        /// until Dispose.
        /// </summary>
        public ConvertTaskModel(string sourcePath) : base(sourcePath)
        {
            FileListenerMethod();
            AppManager.Current.Account.UserChanged += Account_UserChanged;
        }
        private void Account_UserChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(IsEnablePreview));
            // Only for VIP users does a user change clear the temporary output and reset a
            // finished task.
            if (SettingService.Instance.IsVip)
            {
                this.ReprepareIfNeed();
            }
        }


        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The _disposed flag makes any repeat call return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // The converter is detached and cancelled whether or not disposing is true; any
            // exception from Cancel is swallowed so teardown carries on.
            if (this.Converter != null)
            {
                Converter.OnConvertProcessChanged -= OnConvertProcessChanged;
                Converter.OnConvertCompleted -= OnConvertCompleted;
                Converter.OnConvertFailed -= OnConvertFailed;
                try
                {
                    this.Converter.Cancel();
                }
                catch
                {
                }
                this.Converter = null;
            }

            if (disposing)
            {
                // Dispose managed resources.
                AppManager.Current.Account.UserChanged -= Account_UserChanged;
                FileListener?.Dispose();
                FileListener = null;
            }

            _disposed = true;
        }
        /// <summary>
        /// Each progress event also forces the state to Executing; the reported value is stored
        /// without scaling.
        /// </summary>
        protected virtual void OnConvertProcessChanged(int id, float process)
        {
            ExecuteState = ExecuteState.Executing;
            ExecuteProgress = process;
        }
        protected virtual void OnConvertCompleted(int id, string targetPath)
        {
            // TargetPath is replaced by the path the converter reports, which may differ from the
            // one Execute predicted.
            this.TargetPath = targetPath;
            ExecuteState = ExecuteState.Succeed;
            ExecuteProgress = 100F;
        }
        protected virtual void OnConvertFailed(int id, string failedReason)
        {
            // The reason is stored before the state becomes Failed, so anything reacting to the
            // state change already sees it.
            this.ExecuteFailedReason = failedReason;
            ExecuteState = ExecuteState.Failed;
            UploadErrorFile(failedReason);
        }
        private void UploadErrorFile(string failedReason)
        {
            // Hands the source path, convert type and failure reason to the main view model's
            // error-file uploader.
            ViewModelLocator.Instance.Main.Qiniu_ErrorFileUpload.AsyncUploadFile(this.SourcePath, this.convertType, failedReason);
        }
        internal override void Execute()
        {
            //用户点击开始执行*转换*任务，准备进行调整
            if (ExecuteState != ExecuteState.Waiting)
            {
                // Only a task in the Waiting state starts; in any other state Execute returns
                // without doing anything.
                return;
            }

            //创建相应的文件夹（存储转换后的文件）
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(this.SourcePath);
            // The extension is checked first, so a null or empty value from the base
            // implementation ends Execute before any folder is created.
            string saveExtension = GetSaveExtension();
            if (string.IsNullOrEmpty(saveExtension))
            {
                //文件转换类型错误
                return;
            }
            string savePath = GetSavePath();
            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }
            // Creates the output folder and does nothing if it already exists.
            Directory.CreateDirectory(savePath);
            var argType = GetArgType();

            // Unlike the two checks above, a missing arg type throws, and it does so after the
            // folder has been created.
            if (string.IsNullOrEmpty(argType))
                throw new ArgumentNullException();
            // Input priority is TempFilePath, then DecryptFilePath, then SourcePath, because each
            // later file that exists overwrites filepath.
            string filepath = this.SourcePath;
            if (File.Exists(DecryptFilePath))
            {
                filepath = DecryptFilePath;
            }
            if (File.Exists(this.TempFilePath))
            {
                filepath = this.TempFilePath;
            }
            var convertArg = this.CreatePDFConvertArg(fileNameWithoutExtension, filepath, argType, savePath, saveExtension);
            // Predicts the output file: savePath C:\out, source report.pdf and extension .docx
            // give C:\out\report.docx, with the leading dot trimmed.
            this.TargetPath = Path.Combine(savePath, string.Format("{0}.{1}", fileNameWithoutExtension, saveExtension.TrimStart(new char[] { '.' })));
            switch (this.convertType)
            {
                case ConvertType.PDF2Word:
                case ConvertType.PDF2Excel:
                case ConvertType.PDF2PPT:
                case ConvertType.PDF2TXT:
                    // Word, Excel, PPT and text targets use PDFConvertAPI unless the TransAPIRole
                    // test role is "a", which selects SplitPDF2Document instead.
                    string transApiRole = AppManager.Current.ABTest.GetRole("TransAPIRole");
                    if (transApiRole != "a")
                    {
                        Converter = new PDFConvertAPI(convertArg);
                    }
                    else
                    {
                        Converter = new SplitPDF2Document(convertArg);
                    }
                    break;
                case ConvertType.Image2PDF:
                    Converter = new Image2PDF(convertArg);
                    break;
                case ConvertType.PDF2Image:
                    // Image output goes to a folder, so TargetPath becomes the folder rather than
                    // a single file.
                    this.TargetPath = savePath;
                    Converter = new PDF2ImageConverter(convertArg);
                    break;
                case ConvertType.PDFEncrypt:
                    Converter = new PDFEncrypter(convertArg);
                    break;
                case ConvertType.PDFDecrypt:
                    Converter = new PDFDecrypter(convertArg);
                    break;
                case ConvertType.PDFMerge:
                    Converter = new PDFMerger(convertArg);
                    break;
                case ConvertType.PDFSplit:
                    Converter = new PDFSpliter(convertArg);
                    break;
                case ConvertType.PDFAddWatermark:
                    // Watermark settings are read from the watermark view model at execution time;
                    // the task itself does not store them.
                    convertArg.waterSetModel = ViewModelLocator.Instance.PDFAddWaterMark.WaterToolModel;
                    Converter = new PDFWaterMark(convertArg);
                    break;
                case ConvertType.PDFImageExtraction:
                    Converter = new PDFImageExtraction(convertArg);

                    break;
                case ConvertType.PDFRotate:
                    Converter = new PDFRotate(convertArg);
                    break;
                case ConvertType.PDFCompress: // PDF压缩
                    Converter = new PDFCompressApi(convertArg);
                    break;
                case ConvertType.CAJ2PDF: // CAJ转PDF
                    Converter = new Caj2PDFAPI(convertArg);
                    break;
                case ConvertType.HTML2PDF:
                    Converter = new Html2PDFAPI(convertArg);
                    break;
                
                default:
                    // Any type not listed above falls back to PDFConvertAPI.
                    Converter = new PDFConvertAPI(convertArg);
                    break;
            }
            // Handlers are attached before the state changes and before Convert runs, so no early
            // progress, completion or failure event is missed.
            Converter.OnConvertProcessChanged += OnConvertProcessChanged;
            Converter.OnConvertCompleted += OnConvertCompleted;
            Converter.OnConvertFailed += OnConvertFailed;
            ExecuteState = ExecuteState.Executing;
            Converter.Convert();
        }
        /// <summary>
        /// Gathers the task's current settings into a new argument object; subclasses can override
        /// it to fill extra fields.
        /// </summary>
        internal virtual PDFConvertArg CreatePDFConvertArg(string fileNameWithoutExtension, string filePath
             , string argType, string savePath, string saveExtension)
        {
            // OutPutExtension has its leading dots removed, so ".pdf" becomes "pdf", while
            // SavePath and FileFullPath are passed exactly as Execute resolved them.
            var convertArg = new PDFConvertArg()
            {
                FileNameWithoutExtension = fileNameWithoutExtension,
                FileFullPath = filePath,
                SelectPageModel = this.SelectPageModel,
                PdfPageRotateList = this.PdfPageRotateList,
                RotateAngle = this.RotateAngle,
                TotalPage = this.TotalPage,
                ConvertURL = this.APIUrl,
                TaskID = this.TaskId,
                Arg_Type = argType,
                SavePath = savePath,
                userPassword = this.Password,
                OutPutExtension = saveExtension.TrimStart(new char[] { '.' }),
                ConvertType = ConvertType,
            };
            return convertArg;
        }
        internal override void ReprepareIfNeed()
        {
            // Removing the temporary file makes the next Execute read from the decrypted copy or
            // the source file instead.
            if (File.Exists(TempFilePath))
            {
                File.Delete(TempFilePath);
            }
            TempFilePath = null;
            // Only finished tasks move back to Prepared; every other state is left as it is.
            if (ExecuteState == ExecuteState.Succeed || ExecuteState == ExecuteState.Failed)
            {
                ExecuteState = ExecuteState.Prepared;
            }
        }
        /// <summary>
        /// Does nothing here; subclasses set the load and execute states themselves.
        /// </summary>
        internal override void LoadAttributes()
        {
        }
        /// <summary>
        /// This method and the two below it return null, which makes Execute stop or throw unless a
        /// subclass overrides them.
        /// </summary>
        protected virtual string GetSavePath()
        {
            return null;
        }
        protected virtual string GetSaveExtension()
        {
            return null;
        }
        protected virtual string GetArgType()
        {
            return null;
        }
        internal override void LoadFile()
        {
            // A fresh model always differs by reference, so this assignment also runs
            // ReprepareIfNeed before the base load.
            this.SelectPageModel = new SelectPageModel()
            {
                PageSelect = PageSelectEnum.SelectByPage
            };
            base.LoadFile();
        }

        protected virtual void FileListenerMethod()
        {
            FileListener = new FileListenerServer();
            // FileStateChange receives every change the listener reports for SourcePath.
            FileListener.Run(this.SourcePath, FileStateChange);
        }
        protected virtual void FileStateChange(string oldFullPath, string FullPath, WatcherChangeTypes watcherChangeType)
        {
            switch (watcherChangeType)
            {
                case WatcherChangeTypes.Created:
                    break;
                case WatcherChangeTypes.Deleted:
                    // After a successful conversion, deleting or changing the source no longer
                    // marks the load as failed.
                    if (ExecuteState == ExecuteState.Succeed)
                        break;
                    LoadState = LoadState.Failed;
                    ExecuteFailedReason = "文件被删除或移动,请重新添加文件";
                    break;
                case WatcherChangeTypes.Changed:
                    if (ExecuteState == ExecuteState.Succeed)
                        break;
                    LoadState = LoadState.Failed;
                    ExecuteFailedReason = "文件被移动或更改,请重新添加文件";
                    break;
                case WatcherChangeTypes.Renamed:
                    // A rename is judged by the new path: moving away from SourcePath fails the
                    // load, while a rename back to SourcePath restores Loaded and clears the
                    // reason.
                    if (FullPath != SourcePath)
                    {
                        LoadState = LoadState.Failed;
                        ExecuteFailedReason = "文件被重命名,请重新添加文件";
                    }
                    else
                    {
                        LoadState = LoadState.Loaded;
                        ExecuteFailedReason = string.Empty;
                    }
                    break;
                default:
                    break;
            }

        }
    }
}
