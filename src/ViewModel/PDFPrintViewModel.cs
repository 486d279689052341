/*
 * Runs the print window's view model: a list of PDF print tasks, a preview of one selected task's
 * pages, a page-range box, and a list of installed printers. Files come in through AddDefaultFile
 * or the open-file dialog, and password-protected ones are first decrypted to a copy. Each new
 * task goes into Pdf2WordList, which the base class sees as CurrentList. Selecting, paging and
 * deleting keep CurrentTaskModel, the ColorValue highlight flags, TextPageRange and the "current /
 * total" InputText in step. StartAllConvert then packs the chosen printer, copy count and page
 * range into one PrintPramaModel, gives it to every task and hands off to the base class.
 */
using CommunityToolkit.Mvvm.Input;
using CommonLibrary;
using CommonLibrary.Log;
using Microsoft.Win32;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Models;
using PDFConverter.Services;
using PDFConverter.Tool.MessageWindow;
using PDFConverter.Tool.Utils;
using PDFConverter.Utility;
using PDFConverter.Views;
using PDFConverter.Views.ToolView;
using PDFConverter.Win32Api;
using PdfiumViewer;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows;
using System.Collections.ObjectModel;

namespace PDFConverter.ViewModel
{
    public class PDFPrintViewModel : PrintViewModelBase
    {
        public PrintPramaModel PrintPrama { get; set; }
        /// <summary>
        /// Binds each command to its handler, so the view's buttons and list clicks reach the
        /// methods below.
        /// </summary>
        public PDFPrintViewModel()
        {
            ListBoxItemSeleCmd = new RelayCommand<PrintTaskModel>(SeleListItemIndex);
            AddPageNumCmd = new RelayCommand(AddPageNumAction);
            ReducePageNumCmd = new RelayCommand(RediucePageNumAction);
            DeletSeleItemCmd = new RelayCommand<PrintTaskModel>(DeletItemAction);
            ClosedCmd = new RelayCommand(CloseWindowAction);
            SelePaheRangeCmd = new RelayCommand<PrintPagesType>(SelePrintRange);
        }

        /// <summary>
        /// Index into itemData, the printer list. AddDefaultFile sets it to 0 when it inserts the
        /// default printer first, and StartAllConvert reads the printer name at this index.
        /// </summary>
        private int seleItemIndex;
        public int SeleItemIndex
        {
            get { return seleItemIndex; }
            set
            {
                seleItemIndex = value;
                OnPropertyChanged(nameof(SeleItemIndex));
            }
        }
        private PrintPagesType printPageType;
        public PrintPagesType PrintPagesType
        {
            get { return printPageType; }
            set { SetProperty(ref printPageType, value); }
        }
        /// <summary>
        /// Holds the page range as "start-end" or a single page number, clamped to the current
        /// task's page count by the setter.
        /// </summary>
        String textPageRange;
        public String TextPageRange
        {
            get => textPageRange;
            // Empty input becomes the full range; for TotalPage 10 that is "1-10". Any character
            // other than a digit, ',' or '-' leaves the stored value as it was, though change
            // notification is still raised.
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    value = "1-" + CurrentTaskModel.TotalPage;
                    textPageRange = value;
                }
                else
                {
                    Regex r = new Regex("[^0-9,-]+");
                    if (!r.IsMatch(value))
                    {
                        //加判断
                        if (value.Contains("-"))
                        {
                            // Each part is clamped to 1..TotalPage and the parts are joined again
                            // with '-'. With TotalPage 10, "0-15" becomes "1-10". An empty part is
                            // kept, so "3-" stays "3-".
                            var strs = value.Split('-');
                            string cstr = "";
                            foreach (var str in strs)
                            {
                                string m = str;
                                if (!String.IsNullOrEmpty(str))
                                {
                                    if (int.Parse(str) < 1)
                                    {
                                        m = "1";
                                    }
                                    else if (int.Parse(str) > CurrentTaskModel.TotalPage)
                                    {
                                        m = CurrentTaskModel.TotalPage.ToString();
                                    }
                                }
                                if (!String.IsNullOrEmpty(cstr))
                                    cstr = cstr + "-" + m;
                                else
                                    cstr = m;
                            }
                            textPageRange = cstr;
                        }
                        else if (int.Parse(value) > CurrentTaskModel.TotalPage)
                        {
                            textPageRange = CurrentTaskModel.TotalPage.ToString();
                        }
                        else
                        {
                            textPageRange = value;
                        }
                    }
                }
                OnPropertyChanged(nameof(TextPageRange));
            }
        }
        private int printsNum;
        public int PrintsNum
        {
            get { return printsNum; }
            set { SetProperty(ref printsNum, value); }
        }
        private string inputText;
        public string InputText
        {
            get { return inputText; }
            set { SetProperty(ref inputText, value); }
        }
        /// <summary>
        /// Makes the base class work on this view model's task list.
        /// </summary>
        protected override ObservableCollection<PrintTaskModel> CurrentList => Pdf2WordList;
        private int defaultSele = 0;
        public int DefaultSele
        {
            get { return defaultSele; }
            set
            {
                defaultSele = value;
                OnPropertyChanged(nameof(DefaultSele));
            }
        }
        private ICollectionView toastViewData;
        /// <summary>
        /// Builds the default collection view over itemData on first access. CloseWindowAction
        /// clears the cached view, so the next access creates a new one.
        /// </summary>
        public ICollectionView ToastViewData
        {
            get
            {
                if (toastViewData is null)
                {
                    toastViewData = CollectionViewSource.GetDefaultView(itemData);
                }
                return toastViewData;
            }
        }
        private PrintTaskModel currentTaskModel;
        public PrintTaskModel CurrentTaskModel
        {
            get { return currentTaskModel; }
            set
            {
                currentTaskModel = value;
                OnPropertyChanged(nameof(CurrentTaskModel));
            }
        }
        #region 命令
        public RelayCommand<PrintPagesType> SelePaheRangeCmd { get; set; }
        public RelayCommand ClosedCmd { get; set; }
        public RelayCommand<PrintTaskModel> DeletSeleItemCmd { get; set; }
        public RelayCommand<PrintTaskModel> ListBoxItemSeleCmd { get; set; }
        public RelayCommand ReducePageNumCmd { get; set; }
        public RelayCommand AddPageNumCmd { get; set; }
        #endregion
        #region 数据源
        /// <summary>
        /// Every task the window holds; the item whose ColorValue is true is the highlighted one in
        /// the list.
        /// </summary>
        public ObservableCollection<PrintTaskModel> Pdf2WordList { get; set; } = new ObservableCollection<PrintTaskModel>();
        ObservableCollection<PrintDataModel> itemData = new ObservableCollection<PrintDataModel>();
        #endregion
        #region 方法
        /// <summary>
        /// Always resets to Print_All first, and only applies the requested type when at most one
        /// task is loaded. With several files only the all-pages mode can be chosen.
        /// </summary>
        public void SelePrintRange(PrintPagesType pagesType)
        {
            PrintPagesType = PrintPagesType.Print_All;
            if (Pdf2WordList.Count() < 2)
            {
                PrintPagesType = pagesType;
                if (pagesType == PrintPagesType.Print_Current)
                {
                    // In current-page mode the preview counter reads "1 / 1"; any other mode shows
                    // the real position, such as "3 / 10".
                    InputText = "1" + " / " + "1";
                }
                else
                {
                    InputText = CurrentTaskModel.CurrentPage + " / " + CurrentTaskModel.TotalPage;
                }
            }
        }

        /// <summary>
        /// Unhooks and disposes every task and empties both lists. It iterates a ToList copy
        /// because the collection is cleared right after.
        /// </summary>
        public void CloseWindowAction()
        {
            toastViewData = null;
            foreach (var taskmodel in Pdf2WordList.ToList())
            {
                taskmodel.PropertyChanged -= ConvertTaskModel_PropertyChanged;
                taskmodel.Dispose();
            }
            Pdf2WordList.Clear();
            itemData.Clear();
        }
        /// <summary>
        /// 添加并加载下一页
        /// </summary>
        public void AddPageNumAction()
        {
            if (CurrentTaskModel.CurrentImage is null)
            {
                return;
            }
            if (PrintPagesType == PrintPagesType.Print_Current)
            {
                return;
            }
            // A CurrentPage of 0 or 1 counts as page 1. With CurrentPage 3 of 5 the page becomes 4
            // and zero-based index 3 is rendered; at 5 of 5 it stays 5 and index 4 is rendered
            // again.
            int pageIndex = CurrentTaskModel.CurrentPage < 2 ? 1 : CurrentTaskModel.CurrentPage;
            if (pageIndex < CurrentTaskModel.TotalPage)
            {
                pageIndex += 1;
            }
            CurrentTaskModel.CurrentPage = pageIndex;
            InputText = CurrentTaskModel.CurrentPage + " / " + CurrentTaskModel.TotalPage;
            try
            {
                // Render failures are swallowed, so the counter can move even when the image does
                // not change.
                CurrentTaskModel.RenderImage(pageIndex - 1);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 添加并加载上一页
        /// </summary>
        public void RediucePageNumAction()
        {
            if (CurrentTaskModel.CurrentImage is null)
            {
                return;
            }
            if (PrintPagesType == PrintPagesType.Print_Current)
            {
                return;
            }
            int pageIndex = CurrentTaskModel.CurrentPage < 2 ? 1 : CurrentTaskModel.CurrentPage;
            if (pageIndex > 1)
            {
                pageIndex -= 1;
            }
            CurrentTaskModel.CurrentPage = pageIndex;
            InputText = CurrentTaskModel.CurrentPage + " / " + CurrentTaskModel.TotalPage;
            try
            {
                CurrentTaskModel.RenderImage(pageIndex - 1);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 设置当前展示索引
        /// </summary>
        /// <param name="printTaskModel"></param>
        public void SeleListItemIndex(PrintTaskModel printTaskModel)
        {
            printTaskModel.ColorValue = true;
            bool isSele = false;
            foreach (var taskModel in Pdf2WordList)
            {
                if (taskModel == printTaskModel)
                {
                    taskModel.ColorValue = true;
                    CurrentTaskModel = taskModel;
                    isSele = true;
                }
                else
                {
                    taskModel.ColorValue = false;
                }
            }
            // If the argument is not in the list, the first task is chosen instead. If the list is
            // empty, only the previous current task's image is cleared, because CurrentTaskModel
            // still refers to it.
            if (isSele)
            {
                CurrentTaskModel.CurrentPage = 1;
            }
            else if (Pdf2WordList.Count() != 0)
            {
                var m = Pdf2WordList.First();
                m.ColorValue = true;
                CurrentTaskModel = m;
                CurrentTaskModel.CurrentPage = 1;
            }
            else
            {
                CurrentTaskModel.CurrentImage = null;
            }
            if (Pdf2WordList.Count() != 0)
            {
                // CurrentPage is already 1 here, so the range becomes "1-TotalPage" and the first
                // page (index 0) is drawn.
                TextPageRange = $"{CurrentTaskModel.CurrentPage}-{CurrentTaskModel.TotalPage}";
                InputText = CurrentTaskModel.CurrentPage + " / " + CurrentTaskModel.TotalPage;
                try
                {
                    CurrentTaskModel.RenderImage(0);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The removed task is unhooked and disposed, and the first remaining task becomes current.
        /// With two or more tasks left, SelePrintRange forces all-pages mode. SelectedCount is
        /// raised so the base class's count binding updates.
        /// </summary>
        public void DeletItemAction(PrintTaskModel printTaskModel)
        {
            Pdf2WordList.Remove(printTaskModel);
            printTaskModel.PropertyChanged -= ConvertTaskModel_PropertyChanged;
            printTaskModel.Dispose();
            if (Pdf2WordList.Count() != 0)
            {
                SeleListItemIndex(Pdf2WordList.First());
            }
            else
            {
                InputText = "0 / 0";
            }
            if (Pdf2WordList.Count() > 1)
            {
                SelePrintRange(PrintPagesType.Print_All);
            }
            OnPropertyChanged(nameof(this.SelectedCount));
        }

        /// <summary>
        /// Lets the base class clear its state first, then empties the task list and resets the
        /// preview image and the counter.
        /// </summary>
        protected override void DeletAll()
        {
            base.DeletAll();
            Pdf2WordList.Clear();
            CurrentTaskModel.CurrentImage = null;
            InputText = "0 / 0";
            OnPropertyChanged(nameof(this.SelectedCount));
        }
        /// <summary>
        /// Opens one file given by path, makes the first task in the list current and highlighted
        /// with the full range, and fills the printer list.
        /// </summary>
        public void AddDefaultFile(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            GenerateNewTask(fileInfo);
            // Takes the first entry of CurrentList, so it assumes GenerateNewTask has added the
            // file to Pdf2WordList.
            var moo = CurrentList.First();
            CurrentTaskModel = moo;
            CurrentTaskModel.ColorValue = true;
            TextPageRange = "1-" + CurrentTaskModel.TotalPage;
            CurrentTaskModel.CurrentPage = 1;
            InputText = CurrentTaskModel.CurrentPage + " / " + CurrentTaskModel.TotalPage;
            // 获取打印设置列表
            using (var pdfxx = PdfiumViewer.PdfDocument.Load(moo.SourcePath))
            {
                // The PdfiumViewer print document is used only to read the default printer's name.
                // Both it and the loaded PDF are disposed when the using blocks end.
                using (PrintDocument printDcument = pdfxx.CreatePrintDocument())
                {
                    itemData.Clear();
                    //为Combox添加数据，默认存在的选项
                    string defaultPrinter = printDcument.DefaultPageSettings.PrinterSettings.PrinterName;
                    // The default printer goes in at index 0 with SeleItemIndex set to 0. If no
                    // name comes back, nothing is inserted and SeleItemIndex keeps its previous
                    // value.
                    if (!string.IsNullOrEmpty(defaultPrinter))//默认选项
                    {
                        SeleItemIndex = 0;
                        itemData.Insert(0, new PrintDataModel { Name = defaultPrinter, IsSeleItem = true });
                    }
                    //取出已经安装的打印机名称
                    foreach (string item in PrinterSettings.InstalledPrinters)
                    {
                        // Installed printers are appended, skipping the default one (already at
                        // index 0) and any whose name contains "导出为WPS".
                        if (!defaultPrinter.Equals(item) && !item.Contains("导出为WPS"))
                        {
                            itemData.Add(new PrintDataModel { Name = item, IsSeleItem = false });
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Runs as async void from the add-file command. Files the helper reports as user-password
        /// protected open the modal password window; the rest become tasks directly.
        /// </summary>
        protected override async void AddFileMethodAsync(AddFileBehaviorEnum AddFileBehavior)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "PDFFiles|*.pdf";
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == true)
            {
                var selectedFiles = openFileDialog.FileNames.ToList();
                foreach (var filePath in selectedFiles)
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if ((await PDFPasswordHelp.IsPasswordProtected(fileInfo.FullName)) == PasswordProtectType.User)//密码保护的文档提醒用户
                    {
                        ShowPasswordInputWindow(fileInfo);
                    }
                    else
                    {
                        GenerateNewTask(fileInfo);
                    }
                }
                // Keeps the highlight only on the first task already highlighted and clears every
                // other one.
                bool isSele = false;
                foreach (var taskModel in Pdf2WordList)
                {
                    if (taskModel.ColorValue && !isSele)
                    {
                        isSele = true;
                    }
                    else
                    {
                        taskModel.ColorValue = false;
                    }
                }
                // When nothing is highlighted, the first task becomes current. It is converted to
                // images into its TargetPath and page index 0 is rendered.
                if (!isSele && Pdf2WordList.Count() != 0)
                {
                    var moo = CurrentList.First();
                    CurrentTaskModel = moo;
                    CurrentTaskModel.CurrentPage = 1;
                    CurrentTaskModel.ColorValue = true;
                    CurrentTaskModel.ConvertToImages(CurrentTaskModel.TargetPath);
                    CurrentTaskModel.RenderImage(0);
                }
            }
            // Loading two or more files forces all-pages mode, the same rule as in SelePrintRange.
            if (Pdf2WordList.Count() > 1)
            {
                SelePrintRange(PrintPagesType.Print_All);
            }
            OnPropertyChanged(nameof(this.SelectedCount));// 添加文件用
        }

        private void ShowPasswordInputWindow(FileInfo fileInfo)
        {
            // Shows the dialog modally over the main window. PasswordSureAction is the callback
            // that decides whether the entered password opens the file.
            var passwordInputWindow = new PasswordInputWindow();
            passwordInputWindow.DataContext = new PasswordInputViewModel()
            {
                FileInfo = fileInfo,
                SureDelegate = PasswordSureAction
            };
            passwordInputWindow.Owner = Application.Current.MainWindow;
            passwordInputWindow.ShowDialog();
        }

        /// <summary>
        /// 密码输入成功回调
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="password"></param>
        public bool PasswordSureAction(FileInfo fileInfo, string password)
        {
            // The copy's name is the current time in MM-dd-HH-mm-ss form, a dash and the original
            // file name, so report.pdf becomes
            // "<month>-<day>-<hour>-<minute>-<second>-report.pdf".
            string timeDateTime = System.DateTime.Now.ToString("MM-dd-HH-mm-ss") + "-" + System.IO.Path.GetFileName(fileInfo.FullName);
            PdfSharp.Pdf.PdfDocument pdfDocument;
            string maddd = null;
            string creatpath = "DecryptedFiles";
            maddd = PathUtils.CreatUserRoleFilePath(timeDateTime, creatpath);
            try
            {
                var message = PDFPasswordHelp.Decode(fileInfo.FullName, maddd, password);
                // An empty message means Decode succeeded, and the copy is opened with PdfSharp in
                // Modify mode. Any other message is mapped to an owner-password, wrong-password or
                // generic failure prompt.
                if (string.IsNullOrEmpty(message))
                {
                    pdfDocument = PdfReader.Open(maddd, password, PdfDocumentOpenMode.Modify);
                }
                else
                {
                    if (message.Contains("owner password"))
                    {
                        CommonMessageBox.Show("请输入编辑密码，而不是打开密码", CommonMessageBoxIcon.Prompt);
                    }
                    else if (message.Equals("Bad user password"))
                    {
                        CommonMessageBox.Show("密码错误", CommonMessageBoxIcon.Prompt);
                    }
                    else
                    {
                        CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt);
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // PdfSharp reports a wrong password through this exception message, which is
                // matched exactly.
                if (ex.Message.Equals("The specified password is invalid."))
                {
                    CommonMessageBox.Show("密码错误", CommonMessageBoxIcon.Prompt);
                    return false;
                }
                else
                {
                    CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt);
                    return false;
                }
            }
            if (pdfDocument != null && pdfDocument.PageCount > 0)
            {
                // Encryption and passwords are removed, and the copy is saved over itself if
                // PdfSharp allows it. The task is built from this unencrypted file, so later
                // rendering needs no password.
                pdfDocument.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
                string s = "";
                if (pdfDocument.CanSave(ref s))
                {
                    pdfDocument.Save(maddd);
                    FileInfo fileInfos = new FileInfo(maddd);
                    GenerateNewTask(fileInfos);
                }
                else
                {
                    CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt);
                    return false;
                }
            }
            else
            {
                CommonMessageBox.Show("打开失败", CommonMessageBoxIcon.Prompt);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when any task in the list has ColorValue set; an empty list gives false.
        /// </summary>
        public bool TaskModelIsSele()
        {
            bool isSele = false;
            foreach (var taskModel in Pdf2WordList)
            {
                if (taskModel.ColorValue == true)
                {
                    isSele = true;
                }
            }
            return isSele;
        }
        /// <summary>
        /// Null tasks and tasks that CheckTaskExistState reports as already present are skipped.
        /// </summary>
        protected override void AddGeneratedTask(PrintTaskModel taskModel)
        {
            if (taskModel == null) return;
            Logger.LogInfo($"{MethodBase.GetCurrentMethod().DeclaringType.FullName} {MethodBase.GetCurrentMethod().Name}", null);
            if (!CheckTaskExistState(Pdf2WordList.ToList(), taskModel))
            {
                Pdf2WordList.Add(taskModel);
                // When nothing is highlighted, the new task becomes current with the full range
                // and page 1. This method does not set ColorValue itself.
                if (!TaskModelIsSele())
                {
                    CurrentTaskModel = taskModel;
                    TextPageRange = "1-" + CurrentTaskModel.TotalPage;
                    CurrentTaskModel.CurrentPage = 1;
                    InputText = CurrentTaskModel.CurrentPage + " / " + CurrentTaskModel.TotalPage;
                }
            }
        }

        protected override PrintTaskModel CreateTaskModel(FileInfo fileInfo)
        {
            return new PrintTaskModel(fileInfo.FullName);
        }
        /// <summary>
        /// One PrintPramaModel instance is shared by every task, so all files print with the same
        /// printer, copy count and page numbers.
        /// </summary>
        protected override void StartAllConvert()
        {
            try
            {
                PrintPramaModel data = new PrintPramaModel();

                data.PrintNum = printsNum;
                // Assumes itemData has an entry at SeleItemIndex, which AddDefaultFile sets up.
                var namem = itemData[SeleItemIndex];
                data.PrinterName = namem.Name;
                data.PagesType = PrintPagesType;
                if (PrintPagesType == PrintPagesType.Print_Current)//如果打印当前只有一页
                {
                    data.startPage = 1;
                    data.endPage = 1;
                }
                else
                {
                    // "3-7" gives start 3 and end 7, "5" gives 5 and 5, and current-page mode
                    // always gives 1 and 1. A part that fails int.Parse, such as the empty end of
                    // "3-", throws.
                    if (TextPageRange.Contains("-"))
                    {
                        var range = TextPageRange.Split(new char[] { '-' });
                        data.startPage = int.Parse(range.First());
                        data.endPage = int.Parse(range.Last());
                    }
                    else
                    {
                        data.startPage = int.Parse(TextPageRange);
                        data.endPage = int.Parse(TextPageRange);
                    }
                }
                foreach (var taskModel in Pdf2WordList)
                {
                    taskModel.PrintPramaModel = data;
                }
                // Any exception above is caught, so base.StartAllConvert is not called and no
                // print starts.
                base.StartAllConvert();
            }
            catch (Exception)
            {
            }
        }

        protected override void AllConvertTaskCompleted(float successRate)
        {
        }

        protected override bool CanAddFileMethod(AddFileBehaviorEnum AddFileBehavior) => true;

        protected override void ConvertTaskFailed(PrintTaskModel convertTaskModel)
        {
        }

        protected override void ConvertTaskSucceed(PrintTaskModel convertTaskModel)
        {
        }

        /// <summary>
        /// Name the base class uses for its keep-alive worker thread.
        /// </summary>
        protected override string KeepAliveThreadName()
        {
            return "PDFPrintThread";
        }
        #endregion
    }
    /// <summary>
    /// Print settings for a task: printer, copy count, page mode and a 1-based start and end page
    /// as filled in by StartAllConvert. PrintRange is never assigned in this view model.
    /// </summary>
    public class PrintPramaModel
    {
        /// <summary>
        /// 打印机名称
        /// </summary>
        public string PrinterName { get; set; }
        /// <summary>
        /// 打印份数
        /// </summary>
        public int PrintNum { get; set; }
        /// <summary>
        /// 打印范围对象
        /// </summary>
        public PrintRange PrintRange { get; set; }
        /// <summary>
        /// 打印范围
        /// </summary>
        public PrintPagesType PagesType { get; set; }
        /// <summary>
        /// 开始页
        /// </summary>
        public int startPage;
        /// <summary>
        /// 结束页
        /// </summary>
        public int endPage;
    }
}
