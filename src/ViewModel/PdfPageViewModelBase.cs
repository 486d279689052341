using Microsoft.Win32;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Interfaces;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using PDFConverter.Services;
using PDFConverter.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// Base of the pages that take PDF files (PDF-to and the PDF actions): the add, drop and
    /// right-menu entries accept .pdf files only, a file with an open password is asked for it and
    /// decrypted into PDFPasswordHelp.DecryptFolder, and a free user passes the limit toast before
    /// a start.
    /// </summary>
    public abstract class PdfPageViewModelBase : ConvertViewModelBase, IUACDrag
    {
        public ObservableCollection<ConvertTaskModel> PdfList { get; set; } = new ObservableCollection<ConvertTaskModel>();

        protected override ObservableCollection<ConvertTaskModel> CurrentList => PdfList;

        /// <summary>
        /// Name of the page in the analytics and limit toast calls, e.g. "PDF_Split".
        /// </summary>
        protected abstract string EventName { get; }

        /// <summary>
        /// False for a page that hands the password to its worker itself (decrypt).
        /// </summary>
        protected virtual bool DecryptsOnAdd => true;

        /// <summary>
        /// True for a path with the .pdf extension, in any case.
        /// </summary>
        public static bool IsPdfFile(string path)
        {
            return !string.IsNullOrWhiteSpace(path)
                && string.Equals(Path.GetExtension(path), ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        protected override string ConfirmEventLocation() => EventName;

        protected override string ConfirmFunSwitchEventActionType() => "";

        protected override string KeepAliveThreadName() => EventName + "Thread";

        protected override bool CanAddFileMethod(AddFileBehaviorEnum AddFileBehavior)
        {
            return !(AddFileBehavior == AddFileBehaviorEnum.ClickTabItem && CurrentList != null && CurrentList.Count > 0);
        }

        protected override void AddFileMethodAsync(AddFileBehaviorEnum AddFileBehavior)
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "(*.pdf)|*.pdf"
            };
            if (dialog.ShowDialog() == true)
            {
                AddPdfFiles(dialog.FileNames);
            }
        }

        protected override void FileDropMethod(DragEventArgs e)
        {
            if (e == null || !e.Data.GetDataPresent(DataFormats.FileDrop))
                return;
            AddPdfFiles((string[])e.Data.GetData(DataFormats.FileDrop));
        }

        public void UACDragDropAddFile(string[] dropFilePaths)
        {
            AddPdfFiles(dropFilePaths);
        }

        protected override void RightKeyMethod(ConvertType p)
        {
            var files = App.AssociateFiles;
            App.ClearExeAction();
            if (files != null && files.Length > 0)
            {
                AddPdfFiles(files);
            }
        }

        /// <summary>
        /// Adds the existing PDF files among the paths; other files are left out.
        /// </summary>
        public async void AddPdfFiles(IEnumerable<string> paths)
        {
            if (paths == null)
                return;
            foreach (var path in paths.Where(p => IsPdfFile(p) && File.Exists(p)).ToList())
            {
                var fileInfo = new FileInfo(path);
                string decryptFilePath = fileInfo.FullName;
                if (DecryptsOnAdd && await PDFPasswordHelp.IsPasswordProtected(fileInfo.FullName) == PasswordProtectType.User)
                {
                    decryptFilePath = AskPasswordAndDecrypt(fileInfo);
                    if (decryptFilePath == null)
                        continue;
                }
                GenerateNewTask(fileInfo, decryptFilePath);
            }
        }

        /// <summary>
        /// Asks for the open password and writes a decrypted copy; null when the user cancels.
        /// </summary>
        private string AskPasswordAndDecrypt(FileInfo fileInfo)
        {
            string decryptFilePath = null;
            var viewModel = new PasswordInputViewModel
            {
                FileInfo = fileInfo,
                SureDelegate = (file, password) =>
                {
                    Directory.CreateDirectory(PDFPasswordHelp.DecryptFolder);
                    var target = Path.Combine(PDFPasswordHelp.DecryptFolder, Guid.NewGuid().ToString("N") + ".pdf");
                    var state = PDFPasswordHelp.Decode(file.FullName, target, password);
                    if (!string.IsNullOrEmpty(state))
                    {
                        CommonMessageBox.Show("密码错误", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                        return false;
                    }
                    decryptFilePath = target;
                    return true;
                }
            };
            var window = new PasswordInputWindow
            {
                DataContext = viewModel,
                Owner = Application.Current?.MainWindow
            };
            window.ShowDialog();
            return decryptFilePath;
        }

        protected ConvertTaskModel GenerateNewTask(FileInfo fileInfo, string decryptFilePath)
        {
            return AddNewTask(CreateTaskModel(fileInfo, decryptFilePath));
        }

        protected override ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            return new PdfActionTaskModel(fileInfo.FullName, decryptFilePath, ShowConvertType, this);
        }

        protected override void AddGeneratedTask(ConvertTaskModel taskModel)
        {
            if (taskModel == null || CurrentList == null)
                return;
            if (!CheckTaskExistState(CurrentList.ToList(), taskModel))
            {
                CurrentList.Add(taskModel);
            }
        }

        protected override async void StartAllConvert()
        {
            if (await PassLimitAsync())
            {
                base.StartAllConvert();
            }
        }

        protected override async void StartConvert(ConvertTaskModel taskModel)
        {
            if (await PassLimitAsync())
            {
                base.StartConvert(taskModel);
            }
        }

        /// <summary>
        /// A VIP starts at once; a free user starts only when the limit toast lets the job go on.
        /// </summary>
        protected virtual async Task<bool> PassLimitAsync()
        {
            if (SettingService.Instance.IsVip)
                return true;
            return await LimitToastHelp.ShowLimitToastAsync(EventName, ShowConvertType, false, true);
        }

        protected override void ConvertTaskSucceed(ConvertTaskModel convertTaskModel)
        {
        }

        protected override void ConvertTaskFailed(ConvertTaskModel convertTaskModel)
        {
        }

        protected override void AllConvertTaskCompleted(float successRate)
        {
            if (!SettingService.Instance.IsVip)
            {
                RunOnUI(() => LimitToastHelp.ShowLimitToastAsync(EventName, ShowConvertType));
            }
        }
    }
}
