/*
 * Backs a PDF-only document page: a dialog, drag and drop, a right-click file association or a
 * double-click association all end in SetSource, which loads one PDF into the collection and shows
 * it. For PDFs with a user password, SetSource asks for the password through PasswordInputHelper,
 * whose callback ValidatePassword writes a decrypted copy into a DecryptedFiles folder and checks
 * it by reopening it; SetSource then loads that copy. Cleanup runs before each load, so the
 * collection holds at most one model. Failures either pulse the shared error flag or show a
 * message box.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Models;
using PDFConverter.Tool;
using PDFConverter.Tool.Utils;
using PDFConverter.Utils;
using PDFConverter.Services;
using PDFConverter.Views.ToolView;
using PDFConverter.ViewModels;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using System.Linq;
using CV = PDFConverter.Tool.Common;

namespace PDFConverter.ViewModel.PDFDoc
{
    public class PDFDocPageViewModelBase2 : ObservableObject
    {
        #region 属性


        private PdfDocumentDataModel2 _currentPdfDocumentContent;
        private RelayCommand _openPdfFileCommand;
        private RelayCommand _openNewPDFCmd;
        private RelayCommand _closePDFCmd;

        public PdfDocumentDataModel2 CurrentPdfDocumentContent
        {
            get => _currentPdfDocumentContent;
            set
            {
                SetProperty(ref _currentPdfDocumentContent, value);
                // IsEmptyContent is computed from this property, so its change is raised here by
                // name.
                OnPropertyChanged(nameof(IsEmptyContent));
            }
        }

        public bool IsEmptyContent => CurrentPdfDocumentContent == null;


        /// <summary>
        /// Commands are created on first read and cached; unlike those in the base page, they have
        /// no setter.
        /// </summary>
        public RelayCommand OpenPdfFileCommand
        {
            get { return _openPdfFileCommand ?? (_openPdfFileCommand = new RelayCommand(OpenPdfFile)); }
        }

        public RelayCommand OpenNewPDFCmd
        {
            get { return _openNewPDFCmd ?? (_openNewPDFCmd = new RelayCommand(OpenNewPDFMethod)); }
        }

        public RelayCommand ClosePDFCmd
        {
            get { return _closePDFCmd ?? (_closePDFCmd = new RelayCommand(ClosePDFMethod)); }
        }

        public RelayCommand<DragEventArgs> DragEnterCommand { get; }

        public RelayCommand<DragEventArgs> DropCommand { get; }

        /// <summary>
        /// 右键关联 打开
        /// </summary>
        public RelayCommand RightKeyCmd { get; }

        /// <summary>
        /// 双击关联 打开
        /// </summary>
        public RelayCommand<RelayCommandArg> DoubleClickOpenFileCmd { get; }

        private async void OpenPdfFile()
        {
            // Offers .pdf files only.
            var openFileDialog = new OpenFileDialog
            {
                Filter = "PDF(*.pdf)|*.pdf",
                DefaultExt = ".pdf",
                RestoreDirectory = false
            };

            if (openFileDialog.ShowDialog() is true)
            {
                try
                {
                    var isSetSource = await SetSource(openFileDialog.FileName);
                    // A false result from SetSource, meaning the password step was refused or
                    // cancelled or no document was built, simply ends here.
                    if (!isSetSource) return;
                }
                catch (Exception)
                {
                    // Exceptions pulse the error flag true and then false.
                    CV.Instance.IsPdfOpenError = true;
                    CV.Instance.IsPdfOpenError = false;
                }
            }
        }

        private async void OpenNewPDFMethod()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "PDF(*.pdf)|*.pdf",
                DefaultExt = ".pdf",
                RestoreDirectory = false
            };



            // A cancelled dialog opens nothing; errors below pulse IsPdfOpenError_New rather than
            // IsPdfOpenError.
            if (openFileDialog.ShowDialog() is not true) return;

            try
            {
                await SetSource(openFileDialog.FileName);
            }
            catch (Exception)
            {
                CV.Instance.IsPdfOpenError_New = true;
                CV.Instance.IsPdfOpenError_New = false;
            }
        }

        public void DragEnter(DragEventArgs e)
        {
            // Accepts only file-list drags, showing the link cursor; other data is refused with
            // None.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
                return;
            }

            e.Effects = DragDropEffects.None;
        }

        public async void Drop(DragEventArgs e)
        {
            try
            {
                // Returns unless the dropped data is a string array of file paths.
                if (e.Data.GetData(DataFormats.FileDrop) is not string[] filePaths)
                    return;

                // Picks the first non-null path whose extension is .pdf in any case; for ["a.txt",
                // "b.PDF"] it picks "b.PDF". Exceptions from the load are swallowed below.
                var filePath = filePaths.Where(x => x != null).
                    FirstOrDefault(x => Path.GetExtension(x).ToLower() == ".pdf");
                if (filePath == null)
                    return;
                await SetSource(filePath);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 右键关联打开PDF实现
        /// </summary>
        private async void RightKeyMethod()
        {
            // Loads the first associated path; App.ClearExeAction runs only when SetSource returns
            // true, so a refused password or failed load leaves it uncleared.
            if (App.AssociateFiles.Length > 0)
            {
                var pdfPath = App.AssociateFiles[0];
                try
                {
                    var isSetSource = await SetSource(pdfPath);
                    if (!isSetSource) return;
                    App.ClearExeAction();
                }
                catch (Exception)
                {
                    CV.Instance.IsPdfOpenError = true;
                    CV.Instance.IsPdfOpenError = false;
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
                // Runs only when both kFilePath and kNeedVIP are present with a string and a bool
                // value; otherwise nothing happens.
                if (commandArg.Paremeters.TryGetValue("kFilePath", out var filePath) && commandArg.Paremeters.TryGetValue("kNeedVIP", out var needVip))
                {
                    if (filePath is string path && needVip is bool isNeedVip)
                    {
                        // Cleared before loading, so it is cleared even when the load fails or the
                        // password is refused.
                        App.ClearExeAction();

                        var isSetSource = await SetSource(path);
                        if (!isSetSource) return;

                        // Assigned after SetSource, which resets IsNeedVIP to false on success.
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
            catch (Exception)
            {
                // After the error flag is pulsed, the caught exception is replaced by a
                // FileLoadException that this async void method throws.
                CV.Instance.IsPdfOpenError = true;


                CV.Instance.IsPdfOpenError = false;


                throw new FileLoadException();
            }
        }

        private void ClosePDFMethod()
        {
            // Closing with nothing open does nothing; otherwise the next remaining model, or null,
            // becomes current.
            if (CurrentPdfDocumentContent == null)
                return;

            PdfModelObservableCollection.Remove(CurrentPdfDocumentContent);

            CurrentPdfDocumentContent?.Dispose();

            CurrentPdfDocumentContent = PdfModelObservableCollection.FirstOrDefault();
        }

        public ObservableCollection<PdfDocumentDataModel2> PdfModelObservableCollection { get; } =
            new ObservableCollection<PdfDocumentDataModel2>();

        #endregion

        public PDFDocPageViewModelBase2()
        {
            DragEnterCommand = new RelayCommand<DragEventArgs>(DragEnter);
            DropCommand = new RelayCommand<DragEventArgs>(Drop);
            PdfModelObservableCollection.CollectionChanged += UIElementObservableCollection_CollectionChanged;
            RightKeyCmd = new RelayCommand(RightKeyMethod);
            DoubleClickOpenFileCmd = new RelayCommand<RelayCommandArg>(DoubleClickOpenFileMethod);
        }

        public async Task<bool> SetSource(string fileFullName)
        {

            string outPath = null;
            string pdfFilePath = null;

            // Only user (open) passwords lead to a prompt; other protection types load the
            // original path directly.
            if (await PDFPasswordHelp.IsPasswordProtected(fileFullName) == PasswordProtectType.User)
            {
                outPath = null;
                // outPath is captured by the callback and read after the prompt returns; an empty
                // result from InputPassword or an empty outPath ends with false and nothing
                // loaded.
                if (string.IsNullOrEmpty(PasswordInputHelper.InputPassword(new FileInfo(fileFullName), (fileInfoPara, passwordPara) =>
                {
                    return ValidatePassword(fileInfoPara, passwordPara, out outPath);
                })) || string.IsNullOrEmpty(outPath))
                {
                    return false;
                }
                pdfFilePath = outPath;
            }

            else
            {
                pdfFilePath = fileFullName;

            }


            try
            {
                // Cleanup runs inside the try, so the old document is already gone if building the
                // new model throws; the message box then shows the exception text.
                Cleanup();
                var pdfDocumentDataModel = new PdfDocumentDataModel2(pdfFilePath);


                if (pdfDocumentDataModel.CurrentPdfDocument != null)
                {
                    PdfModelObservableCollection.Add(pdfDocumentDataModel);
                    CurrentPdfDocumentContent = PdfModelObservableCollection.FirstOrDefault();
                    // Resets IsNeedVIP so a double-click load can set its own value afterwards.
                    IsNeedVIP = false;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PDFDocPageViewModelBase2SetSource failed, error message: " + e.Message);
                CommonMessageBox.Show(e.Message, CommonMessageBoxIcon.Prompt, "", "", false);
                return false;
            }

        }

        public bool ValidatePassword(FileInfo fileInfo, string password, out string outPath)
        {
            var sourcePath = fileInfo.FullName;
            PdfDocument pdfDocument = null;
            // Uses a 24-hour clock: report.pdf becomes a copy named like
            // "MM-dd-HH-mm-ss-report.pdf", with each field filled from the current time, in the
            // DecryptedFiles folder path that PathUtils builds.
            var now = DateTime.Now.ToString("MM-dd-HH-mm-ss") + "-" + System.IO.Path.GetFileName(fileInfo.FullName);
            var folderName = "DecryptedFiles";
            outPath = PathUtils.CreatUserRoleFilePath(now, folderName);
            try
            {
                // An empty error text means Decode succeeded; the copy is then reopened with the
                // password to confirm it.
                var errorStr = PDFPasswordHelp.Decode(sourcePath, outPath, password);
                if (string.IsNullOrEmpty(errorStr))
                {
                    //这里在打开上面生成的PDF，检验密码是否正确
                    pdfDocument = PdfReader.Open(outPath, password);
                }
                else
                {
                    // Here only "bad user password" gets the wrong-password message and other
                    // texts get a generic failure; outPath is cleared so SetSource loads nothing.
                    if (errorStr.ToLower().Contains("owner password"))
                    {
                        CommonMessageBox.Show("请输入编辑密码，而不是打开密码", CommonMessageBoxIcon.Prompt, "", "", false);
                    }
                    else
                    {
                        if (errorStr.ToLower().Contains("bad user password"))
                        {
                            CommonMessageBox.Show("密码错误", CommonMessageBoxIcon.Prompt, "", "", false);
                        }
                        else
                        {
                            CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt, "", "", false);
                        }
                    }
                    outPath = null;
                    return false;
                }
            }
            catch (PdfReaderException ex)
            {
                // A reopen failure whose message mentions an invalid password shows "wrong
                // password"; other reader errors also clear outPath.
                if (ex.Message.ToLower().Contains("password is invalid"))
                {
                    CommonMessageBox.Show("密码错误", CommonMessageBoxIcon.Prompt, "", "", false);
                    return false;
                }
                else
                {
                    CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt, "", "", false);
                    outPath = null;
                    return false;
                }
            }
            finally
            {
                // The reopened document serves only the check and is disposed on every path; the
                // decrypted file stays on disk for SetSource to load.
                pdfDocument?.Dispose();
            }
            return true;
        }

        private void UIElementObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Lets bindings that read the whole collection re-evaluate on each add, remove or
            // clear.
            OnPropertyChanged("PdfModelObservableCollection");
        }

        public void Cleanup()
        {
            if (CurrentPdfDocumentContent != null)
            {
                PdfModelObservableCollection.Remove(CurrentPdfDocumentContent);
                CurrentPdfDocumentContent?.Dispose();
            }
            PdfModelObservableCollection?.Clear();
        }


        /// <summary>
        /// Virtual hook defaulting to preview mode; no method of this class calls it.
        /// </summary>
        protected virtual bool IsPreview() => true;
    }
}
