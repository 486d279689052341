/*
 * Manages the editor's tabs. Index 0 is a fixed home tab, and each opened document gets a new tab
 * holding a PdfDocumentEditorControl whose DataContext is a PdfDocumentEditorViewModel. Files are
 * opened either through that view model's own OpenFile or by path; opening by path first checks
 * that the file exists and reuses an existing tab when the path is in the recent-file history. A
 * tab is added only when a document was loaded. TabItemCloseEvent messages dispose the tab's
 * editor view model and detach its control, and printing requires VIP status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PDFConverter.Extension;
using PDFConverter.Helper;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using PDFConverter.Models.EditorModels;
using PDFConverter.Services;
using PDFConverter.Utils;
using PDFConverter.ViewModels;
using PDFConverter.ViewModels.PDFDoc;
using PDFConverter.ViewModels.PDFEditor;
using PDFConverter.Views;
using PDFConverter.Views.PDFEditorViews;
using PDFConverter.Views.PDFEditorViews.Tab;
using System.IO;
using PDFConverter.Enums;
using Path = System.IO.Path;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Torlavex.UI;

namespace PDFConverter.ViewModel.PDFEditor
{
    public class PDFEditorViewModel : ObservableObject
    {
        ObservableCollection<EditorPageModel> editorPageList;
        public ObservableCollection<EditorPageModel> EditorPageList
        {
            get
            {
                return editorPageList;
            }
            set
            {
                editorPageList = value;
                OnPropertyChanged(nameof(EditorPageList));
            }
        }

        /// <summary>
        /// This private auto-property is the backing store for SelectEditorItem.
        /// </summary>
        EditorPageModel selectEditorItem { get; set; }
        public EditorPageModel SelectEditorItem
        {
            get
            {
                return selectEditorItem;
            }
            set
            {
                selectEditorItem = value;
                OnPropertyChanged(nameof(SelectEditorItem));
            }
        }
        /// <summary>
        /// 打开文件命令
        /// </summary>
        public RelayCommand OpenFileCommand { get; set; }


        /// <summary>
        /// 切换命令
        /// </summary>
        public RelayCommand SelectionChangedCommand { get; set; }

        public RelayCommand PrintCommand { get; }

        public PDFEditorViewModel()
        {
            EditorPageList = new ObservableCollection<EditorPageModel>();
            SelectionChangedCommand = new RelayCommand(SelectionChanged);
            OpenFileCommand = new RelayCommand(OpenFile);
            PrintCommand = new RelayCommand(Print);

            // The home tab must stay at index 0, because CloseAll skips the first item.
            EditorPageList.Add(new EditorPageModel()
            {
                Header = "主页",
                FilePath = string.Empty,
                IsHomePage = true,
                TabItemUserControl = new HomePageUserControl(),
            });
            // Listens for TabItemCloseEvent, which CloseAll sends for each tab it removes.
            WeakReferenceMessenger.Default.Register<TabItemCloseEvent>(this, (sender, msg) =>
            {
                if (msg.Model is EditorPageModel model)
                {
                    //释放对象
                    if (model.TabItemUserControl.DataContext is PdfDocumentEditorViewModel pdfDocumentEditorViewModel)
                    {
                        pdfDocumentEditorViewModel.Dispose();
                        if (model.TabItemUserControl != null)
                        {
                            // Once the view model is disposed, the control and its DataContext are
                            // dropped, so the closed tab model keeps no reference to either.
                            model.TabItemUserControl.DataContext = null;
                            model.TabItemUserControl = null;
                        }
                    }
                }

            });
        }
        /// <summary>
        /// Choosing and loading the file is left to the new tab's view model. The tab is added and
        /// selected only if a Document came back, and this overload does not check for a tab that
        /// already shows the same file.
        /// </summary>
        public void OpenFile()
        {
            EditorPageModel model = new EditorPageModel()
            {

                TabItemUserControl = new PdfDocumentEditorControl(),
            };
            if (model.TabItemUserControl?.DataContext is PdfDocumentEditorViewModel pdfDocumentEditorViewModel)
            {
                pdfDocumentEditorViewModel.OpenFile();
                if (pdfDocumentEditorViewModel.Document != null)
                {
                    try
                    {
                        model.Header = Path.GetFileName(pdfDocumentEditorViewModel.PdfFilePath);
                        model.FilePath = pdfDocumentEditorViewModel.PdfFilePath;
                        EditorPageList.Add(model);
                        SelectEditorItem = model;
                    }
                    catch (Exception e)
                    {

                    }
                }
            }


        }

        /// <summary>
        /// Only FileNotFoundException counts as missing. Any other failure, such as a file locked
        /// by another process, falls through and returns true, so that the open is still attempted.
        /// </summary>
        private bool FileExists(string path)
        {
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.Read))
                {
                    return true;
                }
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
            }
            return true;
        }

        public void OpenFile(string filePath)
        {
            //文件不存在
            if (!FileExists(filePath))
            {
                CommonMessageBox.Show("文件不存在", Views.ToolView.CommonMessageBoxIcon.Prompt);
                return;
            }
            // The lookup uses the tab's exact FilePath. If the file is in the history but has no
            // open tab, SelectEditorItem becomes null and a new tab is opened below.
            if (ViewModelLocator.Instance.HomePageVM.IsDoesTheHistoryExist(filePath)) //1.判断是否已经打开过文档,已经打开切换到对应界面
            {
                SelectEditorItem = EditorPageList.ToList().FirstOrDefault(x => x.FilePath.Equals(filePath));
                if (SelectEditorItem != null)
                {
                    return;
                }
            }
            // The tab and its control are built on the UI thread.
            UIEx.RunOnUI(() =>
            {
                EditorPageModel model = new EditorPageModel()
                {
                    TabItemUserControl = new PdfDocumentEditorControl(),
                };
                if (model.TabItemUserControl?.DataContext is PdfDocumentEditorViewModel pdfDocumentEditorViewModel)
                {
                    // FilePath is set before loading, but the tab is added only if a Document was
                    // loaded.
                    model.FilePath = filePath;
                    pdfDocumentEditorViewModel.OpenFile(filePath);
                    if (pdfDocumentEditorViewModel.Document != null)
                    {
                        try
                        {
                            model.Header = Path.GetFileName(filePath);
                            EditorPageList.Add(model);
                            SelectEditorItem = model;
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
            });
        }

        /// <summary>
        /// Both kFilePath and kNeedVIP must be present. kNeedVIP must be a bool, but its value is
        /// not read. The optional kFinishAction is queued on the UI thread after OpenFile returns.
        /// Any exception is reported and shown in an error box.
        /// </summary>
        public void OpenFileMethod(RelayCommandArg commandArg)
        {
            try
            {
                if (commandArg.Paremeters.TryGetValue("kFilePath", out object? filePath)
                    && commandArg.Paremeters.TryGetValue("kNeedVIP", out object? needVIPObj))
                {
                    if (filePath is string fullPath && needVIPObj is bool)
                    {
                        App.ClearExeAction();
                        OpenFile(fullPath);
                        if (commandArg.Paremeters.TryGetValue("kFinishAction", out object? handlerObj))
                        {
                            if (handlerObj is Action handler)
                            {

                                UIEx.RunOnUI(() =>
                                {
                                    handler?.Invoke();
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BelviLixAnalysisManager.ReportException(e);
                HandyControl.Controls.MessageBox.Error(ResourceHelper.LoadString("OpenPDF_Error"), ResourceHelper.LoadString("Label_Error"));
            }
        }
        /// <summary>
        /// 切换文档
        /// </summary>
        private void SelectionChanged()
        {

        }


        public void Print()
        {
            // The feature is marked as in use, and the step is reported, before the VIP check.
            GlobalConfig.GlobalConfig.TemporaryVariableConfig.IsUsingFeatures = true;
            BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "2");

            var title = "PDF_Edit";
            // For non-VIP users, a Cancel event is reported and the limit toast is shown without
            // being awaited, and the method stops.
            if (!SettingConfig.Instance.IsVip()) //普通
            {
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");
                LimitToastHelp.ShowLimitToastAsync(title, ConvertType.PDFEdit, false, false, false, FunctEventType.Function_Default);//显示限制栏
                return;
            }

            // The selected document tab prints itself. With no tab selected, or the home tab
            // selected, a temporary empty editor is printed and then disposed by the using block.
            if (SelectEditorItem?.TabItemUserControl?.DataContext is PdfDocumentEditorViewModel document)
            {
                document.Print();
                return;
            }

            using (var emptyDocument = new PdfDocumentEditorViewModel())
            {
                emptyDocument.Print();
            }
        }


        public void CloseAll()
        {
            // ToList takes a snapshot so that tabs can be removed while looping. Skip(1) keeps the
            // home tab. Each close message lets the constructor's handler dispose that tab's
            // editor.
            foreach (var item in EditorPageList.ToList().Skip(1))
            {
                EditorPageList.Remove(item);
                WeakReferenceMessenger.Default.Send<TabItemCloseEvent>(new TabItemCloseEvent(item));
            }
        }
    }
}
