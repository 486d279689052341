using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using Microsoft.Win32;
using PDFConverter.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using PDFConverter.ViewModels;
using PDFConverter.Interfaces;
using System.Threading.Tasks;
using PDFConverter.Utils;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PDFConverter.Tool;
using PDFConverter.Tool.Configs;
using Torlavex.UI.ReachFramework.Utils;
using PDFConverter.Services;
using PDFConverter.Views.ToolView;
using Torlavex.AppBase.Tools;
using PDFConverter.Tool.Utils;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Enums;
using CV = PDFConverter.Tool.Common;

namespace PDFConverter.ViewModel.PDFDoc
{
    /// <summary>
    /// View model for a page that shows one opened document at a time; the collection holds at most
    /// the current model because every successful load clears it first.
    /// </summary>
    public class PDFDocPageViewModelBase : ObservableObject, IUACDrag
    {
        public ObservableCollection<PdfDocumentDataModel> PdfModelObservableCollection { get; set; } =
            new ObservableCollection<PdfDocumentDataModel>();

        private PdfDocumentDataModel _currentPdfDocumentContent;

        public PdfDocumentDataModel CurrentPdfDocumentContent
        {
            get => _currentPdfDocumentContent;
            set
            {
                SetProperty(ref _currentPdfDocumentContent, value);
                // IsEmptyContent is computed, so its change must be raised by hand whenever the
                // current document changes.
                OnPropertyChanged("IsEmptyContent");
            }
        }

        public bool IsEmptyContent => CurrentPdfDocumentContent == null;


        private RelayCommand _OpenPdfFileCommand;

        public RelayCommand OpenPdfFileCommand
        {
            get
            {
                return _OpenPdfFileCommand ?? (_OpenPdfFileCommand = new RelayCommand(() => { OpenFile(); }));
            }

            set
            {
                this._OpenPdfFileCommand = value;
            }
        }



        private RelayCommand _closePDFCmd;

        public RelayCommand ClosePDFCmd
        {
            get
            {
                return _closePDFCmd ?? (_closePDFCmd = new RelayCommand(() =>
                {
                    ClosePDFMethod();
                }));
            }
            set
            {
                this._closePDFCmd = value;
            }
        }

        private RelayCommand _openNewPDFCmd;

        public RelayCommand OpenNewPDFCmd
        {
            get
            {
                return _openNewPDFCmd ?? (_openNewPDFCmd = new RelayCommand(() =>
                {
                    OpenNewPDFMethod();
                }));
            }
            set
            {
                this._openNewPDFCmd = value;
            }
        }

        public RelayCommand<DragEventArgs> DragEnterCommand { get; private set; }

        public RelayCommand<DragEventArgs> DropCommand { get; private set; }

        /// <summary>
        /// 右键关联 打开
        /// </summary>
        public RelayCommand RightKeyCmd { get; set; }

        /// <summary>
        /// 双击关联 打开
        /// </summary>
        public RelayCommand<RelayCommandArg> DoubleClickOpenFileCmd { get; set; }

        private void ClosePDFMethod()
        {
            // Remove before Dispose so the collection never holds a disposed model; when the
            // collection ends up empty, the current document becomes null.
            PdfModelObservableCollection.Remove(CurrentPdfDocumentContent);

            CurrentPdfDocumentContent?.Dispose();

            CurrentPdfDocumentContent = PdfModelObservableCollection.FirstOrDefault();


            if (!IsPreview())
            {
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel", "");
            }
            
        }
        /// <summary>
        /// The dialog filter offers .caj, but AllowedFileExtensions does not, so drag and drop only
        /// accepts .pdf and .ofd files.
        /// </summary>
        protected virtual string OpenFileFilter => "pdf&ofd&caj(*.pdf,*.ofd,*.caj) | *.pdf; *.ofd; *.caj";


        /// <summary>
        /// 打开PDF
        /// </summary>
        protected virtual IEnumerable<string> AllowedFileExtensions
        {
            get
            {
                yield return ".pdf";
                yield return ".ofd";
            }
        }

        private void OpenFile()
        {
            var m = new OpenFileDialog
            {
                Filter = OpenFileFilter,
                Multiselect = false,
                RestoreDirectory = false
            };

            if (!IsPreview())
            {
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Begin", "");
            }


            if (m.ShowDialog() is true)
            {
                try
                {
                    var p = m.FileName;
                    OpenFile(p);
                }
                catch (Exception)
                {
                    // Setting true and then false pulses the flag, so listeners that react to the
                    // change see the error even though the stored value ends false.
                    CommonBase.Instance.IsPdfOpenError = true;
                    CommonBase.Instance.IsPdfOpenError = false;
                }
            }
        }

        /// <summary>
        /// UAC ListViewItem拖拽后，WPF拖拽事件回调方法
        /// </summary>
        /// <param name="dropFilePaths"></param>
        public void UACDragDropAddFile(string[] dropFilePaths)
        {
            if (dropFilePaths == null || dropFilePaths.Length == 0)
            {
                return;
            }

            if (!IsPreview())
            {
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Begin", "");
            }

            // Only the first dropped path with an allowed extension is opened; the rest are
            // ignored. Null entries are skipped before Path.GetExtension is called.
            var filePath = dropFilePaths.Where(t => t != null).
                FirstOrDefault(x => AllowedFileExtensions.Any(p => string.Compare(Path.GetExtension(x), p, true) == 0));
            if (filePath == null)
            {
                if (!IsPreview())
                {
                    BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel", "");

                }

              
                return;
            }

            OpenFile(filePath);
        }

        private void OpenNewPDFMethod()
        {
            var m = new OpenFileDialog
            {
                Filter = OpenFileFilter,
                Multiselect = false,
                RestoreDirectory = false
            };

            if (!IsPreview())
            {
                // This reports Cancel before the dialog is shown, so a confirmed selection is also
                // reported as Cancel.
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel", "");
            }

            if (m.ShowDialog() is true)
            {
                try
                {
                    // Multiselect is off, so FileNames holds at most the one chosen file.
                    var pdf = m.FileNames.ToList().FirstOrDefault();
                    OpenFile(pdf);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                if (!IsPreview())
                {
                    BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel", "");
                }
            }
        }

        public void DragEnter(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
                return;
            }

            e.Effects = DragDropEffects.None;
        }

        public void Drop(DragEventArgs e)
        {
            // A cast that returns null when the drag carries no file list; the check below covers
            // that case and an empty array.
            var filePaths = (String[])e.Data.GetData(DataFormats.FileDrop);
            if (filePaths == null || filePaths.Length == 0)
            {
                return;
            }

            if (!IsPreview())
            {
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Begin", "");
            }

            var filePath = filePaths.Where(t => t != null).
                FirstOrDefault(x => AllowedFileExtensions.Any(p => string.Compare(Path.GetExtension(x), p, true) == 0));
            if (filePath == null)
            {
                if (!IsPreview())
                {
                    BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel", "");
                }

                return;
            }

            OpenFile(filePath);
        }

        /// <summary>
        /// 右键关联打开PDF实现
        /// </summary>
        private void RightKeyMethod()
        {
            // Only the first associated file is used. The pending start action is cleared only
            // after OpenFile returns without throwing.
            if (App.AssociateFiles.Length > 0)
            {
                var pdfPath = App.AssociateFiles[0];
                try
                {
                    OpenFile(pdfPath);
                    App.ClearExeAction();
                }
                catch (Exception)
                {
                    CommonBase.Instance.IsPdfOpenError = true;
                    CommonBase.Instance.IsPdfOpenError = false;
                }
            }
        }

        /// <summary>
        /// 是否需要VIP
        /// </summary>
        public bool IsNeedVIP { get; private set; }

        /// <summary>
        /// 双击关联 打开
        /// </summary>
        /// <param name="commandArg"></param>
        private async void DoubleClickOpenFileMethod(RelayCommandArg commandArg)
        {
            try
            {
                // Nothing happens unless both the path and the VIP flag are present with the
                // expected types.
                if (commandArg.Paremeters.TryGetValue("kFilePath", out var filePath) && commandArg.Paremeters.TryGetValue("kNeedVIP", out var needVip))
                {
                    if (filePath is string path && needVip is bool isNeedVip)
                    {
                        // The start action is cleared before loading, so a failed load does not
                        // run it again.
                        App.ClearExeAction();

                        var isSetSource = await SetSource(path);
                        if (!isSetSource) return;

                        // Set after SetSource, because SetSource resets IsNeedVIP to false on
                        // success.
                        IsNeedVIP = isNeedVip;

                        if (commandArg.Paremeters.TryGetValue("kFinishAction", out var finishAction))
                        {
                            if (finishAction is Action action)
                            {
                                action?.Invoke();
                            }

                        }
                    }

                }


            }
            catch (Exception ex)
            {
                // Pulses the error flag, then reports the exception and shows a message, because
                // async void would otherwise lose the exception.
                CV.Instance.IsPdfOpenError = true;


                CV.Instance.IsPdfOpenError = false;

                BelviLixAnalysisManager.ReportException(ex);

                CommonMessageBox.Show("打开文件失败", CommonMessageBoxIcon.Prompt, "", "", false);
                if (!IsPreview())
                {
                    BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Failed", "");
                }
            }
        }

        public PDFDocPageViewModelBase()
        {
            DragEnterCommand = new RelayCommand<DragEventArgs>(DragEnter);
            DropCommand = new RelayCommand<DragEventArgs>(Drop);
            PdfModelObservableCollection.CollectionChanged += UIElementObservableCollection_CollectionChanged;
            RightKeyCmd = new RelayCommand(RightKeyMethod);
            DoubleClickOpenFileCmd = new RelayCommand<RelayCommandArg>(DoubleClickOpenFileMethod);
        }

        /// <summary>
        /// Returns false for a user-password file; the password dialog then loads a decrypted copy
        /// through PasswordSureAction. Files that need only an owner password open directly.
        /// </summary>
        public async Task<bool> SetSource(string fileFullName)
        {
            // FilePath is kept because PasswordSureAction builds the copy name from it, not from
            // the FileInfo argument.
            FilePath = fileFullName;

           
            var fileInfo = new FileInfo(FilePath);
            if (await PDFPasswordHelp.IsPasswordProtected(fileInfo.FullName) == PasswordProtectType.User)
            {
                ShowPasswordInputWindow(fileInfo);
                return false;
            }

            var result = false;
            // The previous document is disposed before the new one is built, so a failed load
            // leaves the page empty.
            Cleanup();
            var preview = IsPreview();
            var pdfDocumentDataModel = new PdfDocumentDataModel(fileFullName, preview);


            if (pdfDocumentDataModel.CurrentPdfDocument != null)
            {
                PdfModelObservableCollection.Add(pdfDocumentDataModel);
                CurrentPdfDocumentContent = PdfModelObservableCollection.FirstOrDefault();
                //极限下载关联打开OFD设置是否需要VIP
                IsNeedVIP = false;
                result = true;
            }

            return result;
        }

        private void ShowPasswordInputWindow(FileInfo fileInfo)
        {
            var view = new Views.PasswordInputWindow();
            view.DataContext = new PasswordInputViewModel()
            {
                FileInfo = fileInfo,
                SureDelegate = PasswordSureAction,
            };
            view.Owner = Application.Current.MainWindow;
            view.ShowDialog();
        }

        private string FilePath { get; set; }

        public bool PasswordSureAction(FileInfo fileInfo, string password)
        {
            PdfDocument pdfDocument;
            // Copy name is the month-day-hour-minute-second prefix plus the file name, for example
            // 03-07-02-15-09-report.pdf. Hours use the 12-hour "hh" format.
            var now = DateTime.Now.ToString("MM-dd-hh-mm-ss") + "-" + System.IO.Path.GetFileName(FilePath);


            string desktopPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), now);

            try
            {
                // Decode returns an empty string on success, and otherwise the error text; the
                // branches below match on that text.
                var isDecryptSuccess = PDFPasswordHelp.Decode(FilePath, desktopPath, password);
                if (string.IsNullOrEmpty(isDecryptSuccess))
                {
                    // Reopening the written copy with the same password checks that the password
                    // works.
                    pdfDocument = PdfReader.Open(desktopPath, password);

                }
                else
                {

                    if (isDecryptSuccess.Contains("owner password"))
                    {
                        CommonMessageBox.Show("请输入编辑密码，而不是打开密码", CommonMessageBoxIcon.Prompt, "", "", false);

                    }
                    else
                    {

                        if ((isDecryptSuccess.ToLower().Contains("bad user password") ||
                            (isDecryptSuccess.ToLower().Contains("password is invalid"))))
                        {
                            CommonMessageBox.Show("密码错误", CommonMessageBoxIcon.Prompt, "", "", false);
                        }
                        else
                        {
                            CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt, "", "", false);
                        }

                    }
                    return false;
                }
            }
            catch (PdfSharp.Pdf.IO.PdfReaderException e)
            {
                if (e.Message.ToLower().Contains("password is invalid"))
                {
                    CommonMessageBox.Show("密码错误", CommonMessageBoxIcon.Prompt, "", "", false);

                    return false;
                }
                else
                {
                    CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt, "", "", false);
                    return false;
                }
            }

            if (pdfDocument != null && pdfDocument.PageCount > 0)
            {
                // Removing security before saving makes the desktop copy open without a password.
                pdfDocument.SecuritySettings.DocumentSecurityLevel = PdfSharp.Pdf.Security.PdfDocumentSecurityLevel.None;
                string s = "";
                if (pdfDocument.CanSave(ref s))
                {
                    // The copy is saved over itself at the same path before it is loaded as the
                    // current document.
                    pdfDocument.Save(desktopPath);
                    Cleanup();
                    var preview = IsPreview();
                    var pdfDocumentDataModel = new PdfDocumentDataModel(desktopPath, preview);


                    if (pdfDocumentDataModel.CurrentPdfDocument != null)
                    {
                        PdfModelObservableCollection.Add(pdfDocumentDataModel);
                        CurrentPdfDocumentContent = PdfModelObservableCollection.FirstOrDefault();
                    }
                }
                else
                {
                    CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt, "", "", false);
                    return false;
                }
            }
            else
            {
                CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt, "", "", false);
                return false;
            }
            return true;
        }

        private void OpenFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            var extension = Path.GetExtension(filePath);
            // The match is case-sensitive, so a name such as A.PDF is silently ignored, even
            // though drag and drop accepted it.
            switch (extension)
            {
                case ".pdf":
                    OpenPdfFile(filePath);
                    break;

                case ".ofd":
                    OpenOfdFile(filePath);
                    break;
                case ".caj":
                    OpenCAJFile(filePath);
                    break;
            }
        }

        /// <summary>
        /// async void: exceptions from SetSource must be caught here because the caller cannot
        /// observe them.
        /// </summary>
        private async void OpenPdfFile(string filePath)
        {
            try
            {
                await SetSource(filePath);
            }
            catch
            {
                CommonBase.Instance.IsPdfOpenError_New = true;
                CommonBase.Instance.IsPdfOpenError_New = false;
            }
        }

        private void OpenOfdFile(string filePath)
        {
            // OFD and CAJ files are handed to separate progress view models instead of being
            // loaded on this page.
            ViewModelLocator.Instance.ProgressVM.ProcessOpenFileCmd.Execute(filePath);
        }

        private void OpenCAJFile(string filePath)
        {
            ViewModelLocator.Instance.ProgressCajVM.ProcessOpenFileCmd.Execute(filePath);
        }

        private void UIElementObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("PdfModelObservableCollection");
        }

        /// <summary>
        /// Disposes the current model and then empties the collection; the current property itself
        /// is left unchanged until a caller sets it.
        /// </summary>
        public void Cleanup()
        {
            if (CurrentPdfDocumentContent != null)
            {
                PdfModelObservableCollection.Remove(CurrentPdfDocumentContent);
                CurrentPdfDocumentContent?.Dispose();
            }

            PdfModelObservableCollection?.Clear();
        }

        protected virtual bool IsPreview() => true;
    }
}
