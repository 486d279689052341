/*
 * Backs a WPF page-extraction view. A PDF arrives by file dialog, drag-drop or the shell's
 * right-click association. It is checked against a size limit for non-VIP users and for a user
 * (open) password, registered through GetFileDetailsInfo, and loaded with PdfiumViewer into
 * CurrentDocument. ConvertToImages fills PdfPageInfos with one entry per page on a worker thread,
 * then thumbnails render in page order and again on demand as list items load. The export command
 * writes the page numbers held in PdfPageSelectIndex to a new PDF under OutPath. Clear,
 * DeleteRowPdf and WindowUnloaded each cancel the current token, drop thumbnails and dispose the
 * document.
 */
using GlobalConfig;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Interfaces;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using PDFConverter.Services;
using PDFConverter.Utils;
using PDFConverter.ViewModel.Progress;
using PDFConverter.Views;
using PdfiumViewer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// PDF页面提取模型
    /// </summary>
    public class PdfPageExportViewModel
        : PdfBaseModel, IUACDrag
    {
        /// <summary>
        /// Pdfium document for the file being previewed. It is replaced inside ConvertToImages'
        /// worker task and disposed and nulled by ReleaseCurrentDocument. RenderAllImages and the
        /// list-item handlers return early while it is null.
        /// </summary>
        public PdfDocument? CurrentDocument;
        /// <summary>
        /// Created anew by each ConvertToImages call. ReleaseCurrentDocument cancels the latest
        /// one, so page enumeration and bulk thumbnail rendering stop at their next token check.
        /// </summary>
        private CancellationTokenSource? tokenSource;

        #region property

        /// <summary>
        /// PDF页面
        /// </summary>
        private ObservableCollection<PdfPageInfo> pdfPageInfos = new ObservableCollection<PdfPageInfo>();

        /// <summary>
        /// pdf页面信息
        /// </summary>
        public ObservableCollection<PdfPageInfo> PdfPageInfos { get => pdfPageInfos; set => pdfPageInfos = value; }
        /// <summary>
        /// PDF地址
        /// </summary>
        public string? FilePath { get; set; }

        /// <summary>
        /// 选中的页数
        /// </summary>
        public List<int>? PdfPageSelectIndex { get; set; }

        // 定义命令属性
        public RelayCommand? UnloadedCommand { get; set; }

        // 定义命令属性
        public RelayCommand? PdfPageExportCommand { get; private set; }
        public RelayCommand? RightKeyCmd { get; set; }
        /// <summary>
        /// The handlers unbox the item's Tag with an int cast, so each item's Tag must hold its
        /// 1-based page number as an int.
        /// </summary>
        public RelayCommand<ListBoxItem>? ListBoxItemUnloadedCommand { get; set; }
        public RelayCommand<ListBoxItem>? ListBoxItemloadedCommand { get; set; }
        public RelayCommand<RadioButton>? ItemSizeChangeCmd { get; set; }
        public RelayCommand<MouseWheelEventArgs>? PreviewMouseWheelCmd { get; set; }
        #endregion

        /// <summary>
        /// Only the export command gets a can-execute check; every other command here has no check
        /// and always runs.
        /// </summary>
        public PdfPageExportViewModel()
        {
            // 初始化命令和绑定逻辑
            PdfPageExportCommand = new RelayCommand(PdfPageExportMethod, CanPageExport);
            RightKeyCmd = new RelayCommand(RightKeyMethod);
            ListBoxItemUnloadedCommand = new RelayCommand<ListBoxItem>(ListBoxItemUnloaded);
            ListBoxItemloadedCommand = new RelayCommand<ListBoxItem>(ListBoxItemloaded);
            ItemSizeChangeCmd = new RelayCommand<RadioButton>(ItemSizeChangeEvent);
            PreviewMouseWheelCmd = new RelayCommand<MouseWheelEventArgs>(PreviewMouseWheelEvent);
            UnloadedCommand = new RelayCommand(WindowUnloaded);
        }

        /// <summary>
        /// Runs when the view unloads. Releasing first cancels the token and drops thumbnails
        /// before memory is cleared.
        /// </summary>
        public void WindowUnloaded()
        {
            ReleaseCurrentDocument();
            CancelAllImageTaskAndClearMemory();
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        private void CancelAllImageTaskAndClearMemory()
        {
            Comm.ClearMemory();
        }

        /// <summary>
        /// 检查是否可以进行PDF页面提取
        /// </summary>
        /// <returns></returns>
        private bool CanPageExport()
        {
            // True once at least one page entry has IsChecked set; an empty page list yields
            // false.
            return PdfPageInfos.Where(x => x.IsChecked).Count() > 0;
        }

        /// <summary>
        /// Thumbnail item width, starting at 100; the height is always set to this width times 1.4,
        /// truncated.
        /// </summary>
        private int listBoxItemW = 100;

        public int ListBoxItemW
        {
            get { return listBoxItemW; }
            set { SetProperty(ref listBoxItemW, value); }
        }

        /// <summary>
        /// Starts at 140, which is 100 × 1.4 and so matches the default width.
        /// </summary>
        private int listBoxItemH = 140;

        public int ListBoxItemH
        {
            get { return listBoxItemH; }
            set { SetProperty(ref listBoxItemH, value); }
        }


        /// <summary>
        /// 鼠标滚轮事件
        /// </summary>
        /// <param name="args"></param>
        private void PreviewMouseWheelEvent(MouseWheelEventArgs args)
        {
            // 设置缩略图
            var isLeftCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) == true;
            var isRightCtrl = Keyboard.IsKeyDown(Key.RightCtrl) == true;
            // Resizing only happens with either Ctrl key held. The event's Handled flag is never
            // set here.
            if (isLeftCtrl || isRightCtrl)
            {
                // Wheel down shrinks and wheel up grows, in steps of 30. The guard checks the
                // width before the step, so 100 up gives 130 (height 182), and 110 down gives 80
                // (height 112).
                if (args.Delta < 0)
                {
                    if (ListBoxItemW > 100)
                    {
                        ListBoxItemW -= 30;
                        ListBoxItemH = (int)(ListBoxItemW * 1.4);
                    }
                }
                else
                {
                    if (ListBoxItemW < 200)
                    {
                        ListBoxItemW += 30;
                        ListBoxItemH = (int)(ListBoxItemW * 1.4);
                    }
                }
            }
        }

        /// <summary>
        /// Created signalled, so WaitOne in ConvertToImages passes straight through unless the
        /// event is reset.
        /// </summary>
        private ManualResetEvent resetEvent = new ManualResetEvent(true);

        /// <summary>
        /// 缩略图大小事件
        /// </summary>
        /// <param name="radioButton"></param>
        private void ItemSizeChangeEvent(RadioButton radioButton)
        {
            // The radio button's Tag holds a size label: large, medium and small map to widths
            // 200, 150 and 100. Any other tag, or a Tag that is not a string, falls back to 100.
            switch (radioButton.Tag as string)
            {
                case "大":
                    ListBoxItemW = 200;
                    break;

                case "中":
                    ListBoxItemW = 150;
                    break;

                case "小":
                    ListBoxItemW = 100;
                    break;

                default:
                    ListBoxItemW = 100;
                    break;
            }
            // Height follows width at ratio 1.4, e.g. 150 gives 210.
            ListBoxItemH = (int)(ListBoxItemW * 1.4);
        }


        #region method
        /// <summary>
        /// Drop entry for IUACDrag. It clears the current file first, then runs the same load
        /// pipeline as Drop on a plain path array.
        /// </summary>
        public async void UACDragDropAddFile(string[] dropFilePaths)
        {
            string controlName = "PDF_Extract_Page";
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Operation", controlName, "Add_File_DragDrop", "", "");

            Clear();

            // Keeps non-null paths whose extension is .pdf in any letter case; only the first
            // match is loaded.
            string[] fileNames = dropFilePaths.Where(x => x != null && System.IO.Path.GetExtension(x!).ToLower() == ".pdf").ToArray();
            if (fileNames.Count() > 0)
            {
                BelviLixAnalysisManager.TrackCustomEventReport(controlName, "", "Add_File_DragDrop", "Finish", "");
                FilePath = fileNames.First();
                FileInfo pdfFile = new FileInfo(FilePath);
                // Non-VIP users are blocked from files over 2097152 bytes (2 MiB). The limit toast
                // is started without awaiting and loading stops.
                if (pdfFile.Length > 2097152L && !SettingService.Instance.IsVip)
                {
                    LimitToastHelp.ShowLimitToastAsync(controlName, ConvertType.PDFExportPage, true, false, false, FunctEventType.Function_Default, "MainWindow");
                    return;
                }
                // Files needing a user password go to the modal password dialog, whose confirm
                // callback loads a decrypted copy instead. Owner-only protection falls through and
                // loads directly.
                if (await PDFPasswordHelp.IsPasswordProtected(pdfFile.FullName) == PasswordProtectType.User)
                {
                    ShowPasswordInputWindow(pdfFile);
                    return;
                }

                // The file is registered through the base class first, then its pages are
                // enumerated and rendered.
                await GetFileDetailsInfo(new string[] { fileNames.First() });

                await ConvertToImages(fileNames.First());
            }
        }

        /// <summary>
        /// Loads the first file in App.AssociateFiles, which the shell right-click menu supplies.
        /// It does not call Clear first. App.ClearExeAction runs only after a full load, so the
        /// size-limit and password early returns skip it.
        /// </summary>
        private async void RightKeyMethod()
        {
            string controlName = "PDF_Extract_Page";
            string[] fileNames = App.AssociateFiles;
            if (fileNames.Count() > 0)
            {
                BelviLixAnalysisManager.TrackCustomEventReport(controlName, "", "Add_File_Right_Click_Menu", "Finish", "");
                FilePath = fileNames.First();
                FileInfo pdfFile = new FileInfo(FilePath);
                if (pdfFile.Length > 2097152L && !SettingService.Instance.IsVip)
                {
                    LimitToastHelp.ShowLimitToastAsync(controlName, ConvertType.PDFExportPage, true, false, false, FunctEventType.Function_Default, "MainWindow");
                    return;
                }

                if (await PDFPasswordHelp.IsPasswordProtected(pdfFile.FullName) == PasswordProtectType.User)
                {
                    ShowPasswordInputWindow(pdfFile);
                    return;
                }

                await GetFileDetailsInfo(new string[] { fileNames.First() });

                await ConvertToImages(fileNames.First());
                App.ClearExeAction();
            }
        }
        /// <summary>
        /// 拖动文件进入
        /// </summary>
        /// <param name="e"></param>
        public override void DragEnter(DragEventArgs e)
        {
            // 获取拖拽数据格式
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // 允许链接
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                // 不允许复制被拖拽的文件
                e.Effects = DragDropEffects.None;
            }
        }
        /// <summary>
        /// 文件拖动完成
        /// </summary>
        /// <param name="e"></param>
        public override async void Drop(DragEventArgs e)
        {
            // Same pipeline as UACDragDropAddFile, but paths come from the FileDrop data and Clear
            // is not called first.
            string controlName = "PDF_Extract_Page";
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Operation", controlName, "Add_File_DragDrop", "", "");

            // 通过FileDrop获取拖拽而来的文件名
            string[] fileNames = ((string[])e.Data.GetData(DataFormats.FileDrop)).Where(x => x != null && System.IO.Path.GetExtension(x!).ToLower() == ".pdf").ToArray();
            if (fileNames.Count() > 0)
            {
                BelviLixAnalysisManager.TrackCustomEventReport(controlName, "", "Add_File_DragDrop", "Finish", "");
                FilePath = fileNames.First();
                FileInfo pdfFile = new FileInfo(FilePath);
                if (pdfFile.Length > 2097152L && !SettingService.Instance.IsVip)
                {
                    LimitToastHelp.ShowLimitToastAsync(controlName, ConvertType.PDFExportPage, true, false, false, FunctEventType.Function_Default, "MainWindow");
                    return;
                }
                if (await PDFPasswordHelp.IsPasswordProtected(pdfFile.FullName) == PasswordProtectType.User)
                {
                    ShowPasswordInputWindow(pdfFile);
                    return;
                }
                await GetFileDetailsInfo(new string[] { fileNames.First() });

                await ConvertToImages(fileNames.First());
            }
        }

        /// <summary>
        /// Shows the password dialog modally over the main window; ShowDialog blocks until it
        /// closes. SureDelegate is set to PasswordSureAction so the dialog's confirm step can pass
        /// back the file and password.
        /// </summary>
        private void ShowPasswordInputWindow(FileInfo pdfFile)
        {

            var passwordInputWindow = new PasswordInputWindow
            {
                DataContext = new PasswordInputViewModel { FileInfo = pdfFile, SureDelegate = this.PasswordSureAction },
                Owner = System.Windows.Application.Current.MainWindow
            };
            passwordInputWindow.ShowDialog();
        }


        /// <summary>
        /// Decrypts FilePath into a copy on the desktop named with an MM-dd-hh-mm-ss prefix
        /// (12-hour clock), e.g. 'MM-dd-hh-mm-ss-report.pdf' for report.pdf. Every failure shows a
        /// message and returns false. True means the copy was saved without encryption and loading
        /// has started.
        /// </summary>
        public bool PasswordSureAction(System.IO.FileInfo fileInfo, string password)
        {

            PdfSharp.Pdf.PdfDocument tmpPdfDoc = null;
            // The name comes from FilePath, not from the fileInfo argument; hh is 12-hour, so the
            // prefix can repeat within a day.
            string fileName1 = System.DateTime.Now.ToString("MM-dd-hh-mm-ss") + "-" + System.IO.Path.GetFileName(FilePath);
            string guidPath1 = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), fileName1);
            try
            {
                //解密文件
                string state = PDFPasswordHelp.Decode(FilePath, guidPath1, password);
                // An empty or null status means Decode succeeded, and the copy is reopened with
                // PdfSharp in Modify mode using the same password.
                if (string.IsNullOrEmpty(state))
                {
                    tmpPdfDoc = PdfSharp.Pdf.IO.PdfReader.Open(guidPath1, password, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
                }
                else
                {
                    // Non-empty statuses are matched by text. One mentioning an owner password
                    // asks for the edit password, exactly "Bad user password" means a wrong
                    // password, and anything else is a generic open failure.
                    if (state.Contains("owner password"))
                    {
                        CommonMessageBox.Show("请输入编辑密码，而不是打开密码", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                    }
                    else if (state.Equals("Bad user password"))
                    {
                        CommonMessageBox.Show("密码错误", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                    }
                    else
                    {
                        CommonMessageBox.Show("打开失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // PdfSharp's wrong-password exception is recognised only by its exact message;
                // every other exception reports a generic open failure.
                if (ex.Message.Equals("The specified password is invalid."))
                {
                    CommonMessageBox.Show("密码错误", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                    return false;
                }
                else
                {
                    CommonMessageBox.Show("打开失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                    return false;
                }
            }


            // A document that did not open, or has no pages, counts as failure.
            if (tmpPdfDoc != null && tmpPdfDoc.PageCount > 0)
            {
                // Strips encryption and passwords so the saved copy opens without a password in
                // the preview and export steps.
                tmpPdfDoc.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
                string errorMessage = "";
                // CanSave fills errorMessage when the document cannot be written; that text is not
                // shown to the user.
                if (tmpPdfDoc.CanSave(ref errorMessage))
                {
                    // Overwrites the decrypted copy in place with the unencrypted version.
                    tmpPdfDoc.Save(guidPath1);
                    // These Task-returning calls are not awaited, so the method returns true while
                    // the file is still being registered and its pages loaded.
                    GetFileDetailsInfo(new string[] { guidPath1 });
                    ConvertToImages(guidPath1);
                }
                else
                {
                    CommonMessageBox.Show("打开失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                    return false;
                }
            }
            else
            {
                CommonMessageBox.Show("打开失败", Views.ToolView.CommonMessageBoxIcon.Prompt, "", "", false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removing a file's row also drops the preview, since only one document is held in
        /// CurrentDocument.
        /// </summary>
        public override void DeleteRowPdf(PdfFileDetail pdfFileDetail)
        {
            string controlName = "PDF_Extract_Page";
            BelviLixAnalysisManager.TrackCustomEventReport(controlName, "", "Delete_File", "", "");

            PdfFileDetails.Remove(pdfFileDetail);
            ReleaseCurrentDocument();
            CancelAllImageTaskAndClearMemory();
        }

        /// <summary>
        /// Resets everything before a new file; UACDragDropAddFile and LoadPdf call it first. The
        /// null-conditional tolerates a missing base list.
        /// </summary>
        public void Clear()
        {
            PdfFileDetails?.Clear();
            ReleaseCurrentDocument();
            CancelAllImageTaskAndClearMemory();
        }

        /// <summary>
        /// Order matters. Cancelling first stops ConvertToImages and RenderAllImages at their next
        /// check. Nulling each PageImage lets the bitmaps go before the list is cleared. The Pdfium
        /// document is disposed last. A render already awaiting inside RenderImage is not stopped
        /// by the token.
        /// </summary>
        private void ReleaseCurrentDocument()
        {
            tokenSource?.Cancel();
            foreach (var item in PdfPageInfos)
            {
                item.PageImage = null;
            }

            PdfPageInfos?.Clear();
            CurrentDocument?.Dispose();
            CurrentDocument = null;
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        public override async void LoadPdf()
        {
            // Clear runs before the dialog opens, so cancelling the dialog leaves no file loaded.
            string controlName = "PDF_Extract_Page";
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Operation", controlName, "Add_File_Select", "Begin", "");
            Clear();
            BelviLixAnalysisManager.TrackCustomEventReport(controlName, "", "Add_File_Select", "Begin", "");
            // 创建OpenFileDialog
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            //文件下筛选格式
            dlg.Filter = "(*.pdf)|*.pdf";
            // Only a confirmed file choice proceeds; cancelling is just reported.
            if ((bool)dlg.ShowDialog())
            {
                BelviLixAnalysisManager.TrackCustomEventReport(controlName, "", "Add_File_Select", "Finish", "");
                PdfPageInfos.Clear();
                FilePath = dlg.FileName;

                FileInfo pdfFile = new FileInfo(FilePath);
                // 大于2M
                if (pdfFile.Length > 2097152L && !SettingService.Instance.IsVip)
                {
                    LimitToastHelp.ShowLimitToastAsync(controlName, ConvertType.PDFExportPage, true, false, false, FunctEventType.Function_Default, "MainWindow");
                    return;
                }
                if (await PDFPasswordHelp.IsPasswordProtected(pdfFile.FullName) == PasswordProtectType.User)
                {
                    ShowPasswordInputWindow(pdfFile);
                    return;
                }
                await GetFileDetailsInfo(new string[] { FilePath });

                await ConvertToImages(FilePath);
            }
            else
            {
                BelviLixAnalysisManager.TrackCustomEventReport(controlName, "", "Add_File_Select", "Cancel", "");
            }
        }

        /// <summary>
        /// Sets the global in-use flag, then ignores the command while the loading indicator is
        /// visible. VIP users export at once; others must get a true result from the limit toast
        /// first. Either way the checked rows of PdfFileDetails are passed on.
        /// </summary>
        private async void PdfPageExportMethod()
        {
            GlobalConfig.GlobalConfig.TemporaryVariableConfig.IsUsingFeatures = true;
            if (LoadVisibility == Visibility.Visible)
            {
                return;
            }
            var eventName = "PDF_Extract_Page";
            var eventActionType = "Extract";
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, "Extract", eventActionType, "Begin", "");
            if (SettingService.Instance.IsVip)
            {
                var list = PdfFileDetails.Where(x => x.IsChecked == true).ToList();
                await PDFExtractPagesAsync(list, eventName, eventActionType);
            }
            else
            {
                if (await LimitToastHelp.ShowLimitToastAsync(eventName, ConvertType.PDFExportPage, false, true, false, FunctEventType.Function_Default, "MainWindow"))
                {
                    BelviLixAnalysisManager.TrackCustomEventReport(eventName, "", eventActionType, "Begin", "");
                    var list = PdfFileDetails.Where(x => x.IsChecked == true).ToList();
                    await PDFExtractPagesAsync(list, eventName, eventActionType);
                }
                else
                {
                    BelviLixAnalysisManager.TrackCustomEventReport(eventName, "Extract", eventActionType, "Cancel", "");
                }
            }
        }
        /// <summary>
        /// Exports the pages in PdfPageSelectIndex from the first file in list only. An empty list
        /// does nothing. A missing source file is reported before any window opens.
        /// </summary>
        public async Task PDFExtractPagesAsync(List<PdfFileDetail> list, string eventName, string eventActionType)
        {
            if (list.Count > 0)
            {
                var pdf = list.First();
                pdf.Progress = 0;
                var result = false;
                var isExtractPagesOk = false;
                //源文件路径
                if (!File.Exists(pdf.FilePath))
                {
                    // 文件丢失
                    BelviLixAnalysisManager.TrackCustomEventReport(eventName, "Extract", eventActionType, "Failed", "找不到文件");
                    return;
                }
                // destPath is OutPath, the file's name and the source extension, e.g. a.pdf,
                // renamed by GetNewPathForDupes if taken. The temp copy sits beside the source,
                // named without extension.
                string destPath = FileNameCheckHelper.GetNewPathForDupes(OutPath + "\\" + pdf.FileName + Path.GetExtension(pdf.FilePath));
                string tempPath = System.IO.Path.GetDirectoryName(pdf.FilePath);
                string tempFileName = FileNameCheckHelper.GetNewPathForDupes(tempPath + "\\" + pdf.FileName);

                result = false;
                var passwordProtectType = await PDFPasswordHelp.IsPasswordProtected(pdf.FilePath);
                // Owner-password files are first copied to tempFileName; that copy is exported and
                // then deleted. If copying fails, result stays false and the original is exported
                // instead.
                if (passwordProtectType == PasswordProtectType.Owner)
                {
                    //拷贝文件，防止文件丢失，设置性可预览
                    result = await PDFPasswordHelp.CopyPDFContent(pdf.FilePath, tempFileName);
                }
                // The progress window is shown non-modally and on top. It closes only through
                // CloseAction, which goes through Dispatcher.Invoke so it can be raised from any
                // thread.
                var pdfPageEditPorgressWindow = new PdfPageEditPorgressWindow { WindowStartupLocation = WindowStartupLocation.CenterScreen, Topmost = true, ShowInTaskbar = false };

                var viewModel = new PdfPageEditPorgressViewModel();

                viewModel.CloseAction += () =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        pdfPageEditPorgressWindow.Close();
                    });
                };
                viewModel.GetAdvancingProgress(destPath);

                pdfPageEditPorgressWindow.DataContext = viewModel;
                pdfPageEditPorgressWindow.Show();

                // Extraction runs on a worker thread; isExtractPagesOk is written there and read
                // after the await.
                await Task.Run(() =>
                {
                    try
                    {
                        if (PdfPageSelectIndex != null && PdfPageSelectIndex.Count > 0)
                        {
                            //免费版
                            if (!SettingService.Instance.IsVip && PdfPageSelectIndex.Count() > Constants.ConvertLimitNum)
                            {
                                // Free users export at most Constants.ConvertLimitNum pages, taken
                                // from the start of the list. The truncated list is written back
                                // to PdfPageSelectIndex, so it persists for later exports.
                                PdfPageSelectIndex = PdfPageSelectIndex.Take(Constants.ConvertLimitNum).ToList();
                            }
                            // Progress goes from 0 to 0.01 at start, then to 1 after ExportPages
                            // returns, whatever its result.
                            pdf.Progress = 0.01f;

                            if (passwordProtectType == PasswordProtectType.Owner && result)
                            {
                                isExtractPagesOk = PdfExtractorUtility.ExportPages(tempFileName, destPath, PdfPageSelectIndex, ConvertType.PDFExportPage, null);
                                File.Delete(tempFileName);
                            }
                            else
                            {
                                isExtractPagesOk = PdfExtractorUtility.ExportPages(pdf.FilePath, destPath, PdfPageSelectIndex, ConvertType.PDFExportPage, null);
                            }
                            pdf.Progress = 1;
                        }
                        else
                        {
                            //没有选择任何页面
                            BelviLixAnalysisManager.TrackCustomEventReport(eventName, "Extract", eventActionType, "Failed", "选择页面数不符合");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception is reported and counts as failure, including one from
                        // deleting the temp copy after a successful export.
                        BelviLixAnalysisManager.TrackCustomEventReport(eventName, "Extract", eventActionType, "Failed", ex.Message);
                        isExtractPagesOk = false;
                    }
                });
                // Success opens Explorer with the new file selected.
                if (isExtractPagesOk)
                {
                    System.Diagnostics.Process.Start("Explorer", "/select," + destPath);
                    BelviLixAnalysisManager.TrackCustomEventReport(eventName, "Extract", eventActionType, "Finish", "");
                }
                else
                {
                    BelviLixAnalysisManager.TrackCustomEventReport(eventName, "Extract", eventActionType, "Failed", "失败");
                }
            }
        }

        /// <summary>
        /// Loads fileName with Pdfium on a worker thread and adds one PdfPageInfo per page, with
        /// 1-based PageIndex. Adds go through the dispatcher because the collection is bound to the
        /// UI. Invoke is synchronous, so the captured loop variable still holds the current page. A
        /// missing file returns with nothing added.
        /// </summary>
        public async Task ConvertToImages(string fileName)
        {
            // Each call replaces tokenSource, so ReleaseCurrentDocument can cancel only the most
            // recent load.
            tokenSource = new CancellationTokenSource();
            var token = tokenSource.Token;
            await Task.Run(() =>
            {
                resetEvent.WaitOne();

                if (!File.Exists(fileName))
                {
                    return;
                }
                var pdfDocument = PdfDocument.Load(fileName);
                // The previous document is disposed here, on the worker thread, before the new one
                // is published.
                CurrentDocument?.Dispose();
                CurrentDocument = pdfDocument;
                for (int i = 0; i < pdfDocument.PageCount; i++)
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    Application.Current?.Dispatcher.Invoke(() =>
                    {
                        PdfPageInfos.Add(new PdfPageInfo
                        {
                            PageIndex = i + 1,
                        });
                    });
                }
            }, token);
            // Bulk rendering starts only when enumeration was not cancelled.
            if (!token.IsCancellationRequested)
            {
                await RenderAllImages(token);

            }
        }

        /// <summary>
        /// Renders pages one at a time, awaiting each; pages that already have a thumbnail are
        /// skipped inside RenderImage. The count is re-read on every pass, so clearing the list
        /// mid-loop ends it.
        /// </summary>
        private async Task RenderAllImages(CancellationToken token)
        {
            if (CurrentDocument == null || pdfPageInfos.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < pdfPageInfos.Count; i++)
            {
                if (token.IsCancellationRequested)
                {
                    break;
                }
                await RenderImage(i + 1);
            }
        }

        /// <summary>
        /// Acts only for items whose page still has no thumbnail. For page numbers that are
        /// multiples of 11 (11, 22, …) it forces a full collection and waits for finalizers on the
        /// calling thread.
        /// </summary>
        private void ListBoxItemUnloaded(ListBoxItem item)
        {
            if (CurrentDocument == null || pdfPageInfos.Count <= 0)
            {
                return;
            }

            // The page number from Tag must lie between 1 and the page count, since the list index
            // is that number minus one.
            int pageIndex = (int)item.Tag;
            if (pdfPageInfos[pageIndex - 1].PageImage != null)
            {
                return;
            }
            if (pageIndex % 11 == 0)
            {
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Binds the item's IsSelected two-way to the page's IsChecked, so selecting a list item
        /// checks the page that enables export. It then renders the page if it has no thumbnail
        /// yet. The binding is set on every load, replacing any earlier one on that item.
        /// </summary>
        private async void ListBoxItemloaded(ListBoxItem item)
        {
            if (CurrentDocument == null || pdfPageInfos.Count <= 0)
            {
                return;
            }
            int pageIndex = (int)item.Tag;
            Binding binding = new Binding("IsChecked");
            var pageInfo = pdfPageInfos[pageIndex - 1];
            binding.Source = pageInfo;
            binding.Mode = BindingMode.TwoWay;
            item.SetBinding(ListBoxItem.IsSelectedProperty, binding);

            await RenderImage(pageIndex);

        }

        /// <summary>
        /// Takes a 1-based page number; values below 1 are clamped to the first page, so 0 renders
        /// page 1. A page that already has an image is left as is. A null image leaves it empty, so
        /// a later load retries.
        /// </summary>
        private async Task RenderImage(int pageIndex)
        {
            var index = pageIndex - 1;
            if (index < 0)
            {
                index = 0;
            }
            var pageInfo = pdfPageInfos[index];
            if (pageInfo.PageImage == null)
            {
                var image = await ImageHelp.GetPDFImageForPageIndex(CurrentDocument, index, true, Rotation.Rotate0);
                if (image != null)
                {
                    // The image is assigned on the UI thread: directly when already there,
                    // otherwise through Invoke. With no Application.Current, CheckAccess yields
                    // false and Invoke is skipped, so nothing is assigned.
                    if (Application.Current?.Dispatcher.CheckAccess() ?? false)
                    {
                        pageInfo.PageImage = image;
                    }
                    else
                    {
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            pageInfo.PageImage = image;
                        });
                    }
                }
            }
        }
        #endregion

    }

}
