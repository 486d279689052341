/*
 * Keeps the home page's list of recently opened files and acts on it. At construction the list is
 * loaded from a JSON file under the user's AppData folder into AllOpenedFileList, which is kept
 * newest first. ShowFileList is rebuilt as a new collection after each search, clear, removal or
 * add, and the shared "open file" entry is always placed at index 0. Adds and clears rewrite the
 * JSON file. Opening a file, whether from the list, from that entry or by drag-and-drop, is passed
 * on to the editor view model from ViewModelLocator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using PDFConverter.Enums;
using PDFConverter.Extension;
using PDFConverter.Helper;
using PDFConverter.Interfaces;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using PDFConverter.Pdf.Net;
using PDFConverter.Services;
using PDFConverter.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace PDFConverter.ViewModel.PDFEditor
{
    public class HomePageViewModel : ObservableObject,IUACDrag
    {
        /// <summary>
        /// All paths sit under AppData\PDFConvert\RecentlyOpenedFile: cover images go in a
        /// DocumentCover subfolder and the list goes in RecentlyOpenedFile.json.
        /// </summary>
        static readonly string SavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFConvert", "RecentlyOpenedFile");
        static readonly string DocumentCoverSavePath = Path.Combine(SavePath, "DocumentCover");
        static readonly string ConfigPath = Path.Combine(SavePath, "RecentlyOpenedFile.json");
        /// <summary>
        /// A single static instance is shared by every HomePageViewModel. It is the pseudo entry
        /// that opens a new file, marked by IsOpenFileItem, and its Describe text is localized in
        /// the constructor and again on each language change.
        /// </summary>
        static readonly RecentOpenedFileModel defaultOpenItem = new RecentOpenedFileModel()
        {
            Describe = string.Empty,
            DocumentCover = "pack://application:,,,/Images/OpenFile@2x.png",
            IsOpenFileItem = true,
        };
        /// <summary>
        /// 隐私模式
        /// </summary>
        private bool incognitoMode = GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IncognitoMode;
        public bool IncognitoMode
        {
            get
            {
                return incognitoMode;
            }
            set
            {
                incognitoMode = value;
                GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IncognitoMode = value;
                OnPropertyChanged(nameof(IncognitoMode));
            }
        }

        /// <summary>
        /// Holds the stored records only, without the default entry. Index 0 is the most recent
        /// file, because new and reopened files are inserted at the front.
        /// </summary>
        public List<RecentOpenedFileModel> AllOpenedFileList = new List<RecentOpenedFileModel>();
        private ObservableCollection<RecentOpenedFileModel> showFileList;
        /// <summary>
        /// 要显示的文件记录
        /// </summary>
        public ObservableCollection<RecentOpenedFileModel> ShowFileList
        {
            get
            {
                return showFileList;
            }

            set
            {
                showFileList = value;
                OnPropertyChanged(nameof(ShowFileList));
            }
        }
        /// <summary>
        /// 是否能撤销
        /// </summary>
        public bool CanUndo { get; set; }
        /// <summary>
        /// 是否能重做
        /// </summary>
        public bool CanRedo { get; set; }

        /// <summary>
        /// 打开最近文件命令
        /// </summary>
        public RelayCommand<RecentOpenedFileModel> OpenFileCommand { get; set; }
        /// <summary>
        /// 搜索文件命令
        /// </summary>
        public RelayCommand<string?> SearchCommand { get; set; }
        /// <summary>
        /// 清空历史记录
        /// </summary>
        public RelayCommand ClearRecordCommand { get; set; }
        private RelayCommand<DragEventArgs> _dropCommand;
        public RelayCommand<DragEventArgs> DropCommand
        {
            get
            {
                // The command is created on first access and the same instance is reused after
                // that.
                return _dropCommand ?? (_dropCommand = new RelayCommand<DragEventArgs>(Drop));
            }
        }
        /// <summary>
        /// 保存文档命令
        /// </summary>
        public RelayCommand SaveFileCommand { get; set; }
        /// <summary>
        /// 文档另存为命令
        /// </summary>
        public RelayCommand SaveAsFileCommand { get; set; }
        /// <summary>
        /// 撤销命令
        /// </summary>
        public RelayCommand UndoCommand { get; set; }
        /// <summary>
        /// 重做命令
        /// </summary>
        public RelayCommand RedoCommand { get; set; }

        public HomePageViewModel()
        {
            defaultOpenItem.Describe = ResourceHelper.LoadString("Menu_Open");

            // Makes sure the folder exists before the JSON file is loaded or saved. The call does
            // nothing if the folder is already there.
            System.IO.Directory.CreateDirectory(SavePath);

            JsonConfigHelp.LoadConfig<List<RecentOpenedFileModel>>(ref AllOpenedFileList, ConfigPath);

            ShowFileList = new ObservableCollection<RecentOpenedFileModel>(AllOpenedFileList);
            // Because the default entry is inserted at the front, each record appears one index
            // later in ShowFileList than in AllOpenedFileList.
            ShowFileList.Insert(0, defaultOpenItem);

            SearchCommand = new RelayCommand<string?>(Search);
            OpenFileCommand = new RelayCommand<RecentOpenedFileModel>(OpenFile);
            ClearRecordCommand = new RelayCommand(ClearRecord);

            SettingService.Instance.LanguageChangedHandler += OnLanguageChanged;

        }
        private void OnLanguageChanged(string cultureName)
        {
            defaultOpenItem.Describe = ResourceHelper.LoadString("Menu_Open");
            // Builds a new collection from the current items so that the PropertyChanged
            // notification makes the view re-read them, including the default entry's newly
            // localized text.
            ShowFileList = new ObservableCollection<RecentOpenedFileModel>(ShowFileList);
        }
        /// <summary>
        /// 清除历史记录
        /// </summary>
        private async void ClearRecord()
        {
            // Only an explicit true result clears the list; false or null leaves it untouched.
            var messageBoxResult = await CommonMessageBox.ShowAsync(
                       "您确定要清空历史记录？",
                       Views.ToolView.CommonMessageBoxIcon.Prompt,
                       "", "", true);
            if (messageBoxResult == true)
            {
                AllOpenedFileList.Clear();
                ShowFileList = new ObservableCollection<RecentOpenedFileModel>(AllOpenedFileList);
                ShowFileList.Insert(0, defaultOpenItem);

                // Writes the now empty list to the JSON file, so the cleared history persists.
                JsonConfigHelp.SaveConfig<List<RecentOpenedFileModel>>(AllOpenedFileList, ConfigPath);
            }

        }
        /// <summary>
        /// 查找记录
        /// </summary>
        private void Search(string? str)
        {
            // A null, empty or whitespace-only query restores the full list.
            if (string.IsNullOrWhiteSpace(str))
            {
                ShowFileList = new ObservableCollection<RecentOpenedFileModel>(AllOpenedFileList);
                ShowFileList.Insert(0, defaultOpenItem);
                return;
            }

            // string.Contains is an ordinal, case-sensitive match. For example, "Report" matches
            // "AnnualReport" but not "annualreport". Matches keep their newest-first order.
            var findList = AllOpenedFileList.FindAll(x => x.Describe.Contains(str));
            ShowFileList = new ObservableCollection<RecentOpenedFileModel>(findList);
            ShowFileList.Insert(0, defaultOpenItem);
        }
        /// <summary>
        /// 打开文件
        /// </summary>
        private async void OpenFile(RecentOpenedFileModel? model)
        {
            try
            {
                // A null model throws here, and the empty catch swallows it, so nothing happens.
                if (model.IsOpenFileItem)
                {
                    ViewModels.ViewModelLocator.Instance.PDFEditorVM.OpenFile();
                }
                else
                {
                    // A record whose file has gone missing is not opened; the user is asked
                    // instead whether to remove it.
                    if (!File.Exists(model.FullPath))
                    {
                        var messageBoxResult = await CommonMessageBox.ShowAsync(
                                              "文件被删除或移动位置，是否要删除此条记录？",
                                              Views.ToolView.CommonMessageBoxIcon.Prompt,
                                              "", "", true);
                        if (messageBoxResult == true)
                        {
                            // Removal changes only the in-memory list and the view. The JSON file
                            // is rewritten only by a later add or clear.
                            AllOpenedFileList.Remove(model);
                            ShowFileList = new ObservableCollection<RecentOpenedFileModel>(AllOpenedFileList);
                            ShowFileList.Insert(0, defaultOpenItem);
                        }
                    }
                    else
                    {
                        ViewModels.ViewModelLocator.Instance.PDFEditorVM.OpenFile(model.FullPath);
                    }
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 历史记录中释放存在文件
        /// </summary>
        public bool IsDoesTheHistoryExist(string path)
        {
            // Matching uses string.Equals, which is ordinal and case-sensitive. For example,
            // "C:\a.pdf" and "c:\a.pdf" count as different files.
            var model = AllOpenedFileList.FirstOrDefault(x => (x.IsOpenFileItem == false) && x.FullPath.Equals(path));
            if (model != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加最近打开的文件
        /// </summary>
        public async Task AddRecentlyOpenedFile(string path, PdfDocument pdfDocument)
        {
            // In incognito mode nothing is recorded: no cover is made, the list is not changed and
            // no file is saved.
            if (IncognitoMode) //隐私模式
            {
                return;
            }

            var model = AllOpenedFileList.FirstOrDefault(x => (x.IsOpenFileItem == false) && x.FullPath.Equals(path));
            if (model == null)
            {

                string dir = System.IO.Path.GetDirectoryName(path);
                string fileName = System.IO.Path.GetFileNameWithoutExtension(path);


                // The cover is named only after the file name without its extension. So C:\x\a.pdf
                // and D:\y\a.pdf both map to DocumentCover\a.jpg, and an existing cover is reused
                // rather than redrawn.
                string imgPath = System.IO.Path.Combine(DocumentCoverSavePath, fileName + ".jpg");
                if (!File.Exists(imgPath))
                {
                    // The bool result is not checked, so if rendering fails the new record still
                    // points at imgPath.
                    await LoadDocumentCover(pdfDocument, imgPath);
                }

                AllOpenedFileList.Insert(0, new RecentOpenedFileModel()
                {
                    Describe = System.IO.Path.GetFileNameWithoutExtension(path),
                    DocumentCover = imgPath,
                    FullPath = path,
                    OpenTime = DateTime.Now
                });
            }
            else
            {
                // Removing the record and inserting it again moves it to index 0, and its OpenTime
                // is refreshed.
                AllOpenedFileList.Remove(model);

                model.OpenTime = DateTime.Now;
                AllOpenedFileList.Insert(0, model);
            }

            // Rebuilds the view with the default entry first, then saves the whole list.
            ShowFileList = new ObservableCollection<RecentOpenedFileModel>(AllOpenedFileList);
            ShowFileList.Insert(0, defaultOpenItem);

            JsonConfigHelp.SaveConfig<List<RecentOpenedFileModel>>(AllOpenedFileList, ConfigPath);
        }
        /// <summary>
        /// 拖入文件
        /// </summary>
        private void Drop(DragEventArgs e)
        {
            // Reads the dropped paths as a string array and hands them to the same method that
            // IUACDrag callers use directly.
            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            UACDragDropAddFile(files);
        }

        /// <summary>
        /// Extensions are compared case-insensitively when a dropped file is picked. The property
        /// is virtual, so a derived class can change the set.
        /// </summary>
        protected virtual IEnumerable<string> AllowedFileExtensions
        {
            get
            {
                yield return ".pdf";
                yield return ".ofd";
            }
        }

        public void UACDragDropAddFile(string[] files)
        {
            // If there are no paths at all, the method returns before any analytics event is sent.
            if (files == null || files.Length == 0) return;
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Begin");
            BelviLixAnalyTool.SendNewReportStepName(PDFConverter.Enums.ConvertType.PDFEdit, "1");

            // Takes the first non-null path whose extension is allowed and ignores the rest. For
            // example, {"a.txt", "B.PDF", "c.ofd"} gives "B.PDF".
            var file = files
                       .Where(p => p != null)
                       .FirstOrDefault(x => AllowedFileExtensions.Any(p => 0 == string.Compare(System.IO.Path.GetExtension(x), p, true)));

            if (file == null)
            {
                // If no dropped file qualifies, a Cancel event is reported to match the Begin
                // event above, and nothing is opened.
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");
                return;
            }

            ViewModels.ViewModelLocator.Instance.PDFEditorVM.OpenFile(file);
        }
        /// <summary>
        /// Renders the first page as a 180x240 thumbnail and saves it as a JPEG at savePath,
        /// replacing any file already there. The work is queued with Task.Run but runs on the UI
        /// thread through Dispatcher.Invoke. Any exception is passed back through the await and
        /// turned into false, for example when the document has no pages.
        /// </summary>
        private async Task<bool> LoadDocumentCover(PdfDocument pdfDocument, string savePath)
        {
            try
            {
                System.IO.Directory.CreateDirectory(DocumentCoverSavePath);
                return await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        //JPG格式Encoder
                        BitmapEncoder encoder = null;
                        BitmapFrame frame = null;
                        encoder = new JpegBitmapEncoder();
                        frame = pdfDocument.Pages[0].GetThumbnailBitmapSource(180, 240);
                        encoder.Frames.Add(BitmapFrame.Create(frame));

                        using (FileStream fs = new FileStream(savePath, System.IO.FileMode.Create))
                        {
                            encoder.Save(fs);
                        }
                    });

                    return true;
                });
            }
            catch (Exception)
            {
                return false;
            }


        }
    }
}
