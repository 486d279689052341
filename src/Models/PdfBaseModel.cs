/*
 * Abstract base for views that collect a list of PDF files. It holds the file list, an output
 * folder mirrored into the global user config, a select-all flag and the visibility of a loading
 * overlay, and exposes actions through relay commands built in the constructor. Subclasses supply
 * loading, drag-enter, drop and row deletion. GetFileDetailsInfo reads file sizes and page counts
 * off the UI thread, then adds the results through the dispatcher, rejecting the whole batch if
 * any file is password protected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GlobalConfig;
using iTextSharp.text.exceptions;
using PDFConverter.Helper;
using PDFConverter.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PDFConverter.Models
{
    public abstract class PdfBaseModel : ObservableObject
    {
        private ObservableCollection<PdfFileDetail> pdfFileDetails = new ObservableCollection<PdfFileDetail>();
        /// <summary>
        /// Starts from the saved default folder, so a new model opens at the output path last
        /// chosen in this run.
        /// </summary>
        private string outPath = GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.DefaultSavePath;
        private bool isSelectAll = true;
        private Visibility loadVisibility = Visibility.Collapsed;
        public PdfBaseModel()
        {
            LoadPdfCommand = new RelayCommand(LoadPdf);
            DragEnterCommand = new RelayCommand<DragEventArgs>(DragEnter);
            DropCommand = new RelayCommand<DragEventArgs>(Drop);
            DeleteRowPdfCommand = new RelayCommand<PdfFileDetail>(DeleteRowPdf);
            ClearPdfListCommand = new RelayCommand(ClearPdfList);
            SelectOutPathCommand = new RelayCommand(SelectOutPath);
            AllCheckedCommand = new RelayCommand(AllChecked);
            AllUnCheckedCommand = new RelayCommand(AllUnChecked);
            SingleCheckedCommand = new RelayCommand(SingleChecked);
            SingleUnCheckedCommand = new RelayCommand(SingleUnChecked);
        }

        public ObservableCollection<PdfFileDetail> PdfFileDetails
        {
            get => pdfFileDetails;
            set => pdfFileDetails = value;
        }

        public string OutPath
        {
            get => outPath;
            set
            {
                SetProperty(ref outPath, value, nameof(OutPath));
                // Written to the global config on every assignment, even when SetProperty found no
                // change.
                GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.DefaultSavePath = value;
            }

        }

        public bool IsSelectAll
        {
            get => isSelectAll;
            set => SetProperty(ref isSelectAll, value, nameof(IsSelectAll));
        }

        public Visibility LoadVisibility
        {
            get => loadVisibility;
            set => SetProperty(ref loadVisibility, value, nameof(LoadVisibility));
        }

        public abstract void LoadPdf();

        public abstract void DragEnter(DragEventArgs e);

        public abstract void Drop(DragEventArgs e);

        public abstract void DeleteRowPdf(PdfFileDetail pdfFileDetail);
        public RelayCommand LoadPdfCommand { get; private set; }
        public RelayCommand<DragEventArgs> DragEnterCommand { get; private set; }
        public RelayCommand<DragEventArgs> DropCommand { get; private set; }
        public RelayCommand<PdfFileDetail> DeleteRowPdfCommand { get; private set; }

        private void ClearPdfList() => PdfFileDetails.Clear();
        public RelayCommand ClearPdfListCommand { get; private set; }

        private void SelectOutPath()
        {
            var folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            // Cancelling the dialog leaves OutPath untouched.
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                OutPath = folderBrowser.SelectedPath;
            }
        }
        public RelayCommand SelectOutPathCommand { get; private set; }


        /// <summary>
        /// ToList takes a snapshot so ForEach can be used; only the items' flags change, not the
        /// collection.
        /// </summary>
        private void AllChecked() => PdfFileDetails.ToList().ForEach(x => x.IsChecked = true);

        public RelayCommand AllCheckedCommand { get; private set; }

        private void AllUnChecked()
        {
            // Items are cleared only when none is unchecked, so turning the header off after one
            // row was unchecked leaves the other rows checked.
            if (!PdfFileDetails.ToList().Exists(x => (!x.IsChecked)))
                PdfFileDetails.ToList().ForEach(x => x.IsChecked = false);
        }

        public RelayCommand AllUnCheckedCommand { get; private set; }

        private void SingleChecked()
        {
            if (!IsSelectAll)
            {
                // Turns select-all back on once the last unchecked row has been checked.
                if (!PdfFileDetails.ToList().Exists(x => (!x.IsChecked))) IsSelectAll = true;
            }
        }

        public RelayCommand SingleCheckedCommand { get; private set; }

        private void SingleUnChecked() => IsSelectAll = false;

        public RelayCommand SingleUnCheckedCommand { get; private set; }


        public Task<bool> GetFileDetailsInfo(string[] fileNames)
        {
            List<PdfFileDetail> pdfFiles = new List<PdfFileDetail>();
            // Incremented on the worker and read in the continuation, which runs after the worker
            // has finished.
            int badPasswordCount = 0;
            return Task.Run(() =>
            {
                LoadVisibility = Visibility.Visible;
                foreach (string s in fileNames)
                {
                    try
                    {
                        // Size text comes from the file length and the page count from PdfHelper;
                        // a BadPasswordException skips that file and is counted, while other
                        // exceptions are not caught here.
                        pdfFiles.Add(new PdfFileDetail()
                        {
                            FilePath = s,
                            FileName = Path.GetFileNameWithoutExtension(s),
                            FileSize = Helper.Helper.FileSize2String(new FileInfo(s).Length),
                            TotalPages = Pdf.Wpf.PdfHelper.GetNumberOfPDFPages(s)
                        });
                    }
                    catch (BadPasswordException)
                    {
                        badPasswordCount++;
                    }
                }
            }).ContinueWith(result =>
            {
                // Work that touches the shared collection or opens the prompt window is done
                // through the dispatcher.
                var bl = Application.Current?.Dispatcher.Invoke(() =>
                {
                    // If even one file was encrypted, the prompt is shown and none of the readable
                    // files is added, with a result of false; for example, three files with one
                    // encrypted add nothing.
                    if (result.IsCompleted && badPasswordCount > 0)
                    {
                        LoadVisibility = Visibility.Collapsed;
                        new PromptInfoWindow(Application.Current.Resources["PartFileEncrypted"].ToString())
                        {
                            Owner = Application.Current.MainWindow
                        }.ShowDialog();
                        return false;
                    }
                    foreach (var pdfFile in pdfFiles)
                    {
                        PdfFileDetails.Add(pdfFile);
                    }
                    LoadVisibility = Visibility.Collapsed;
                    return true;
                });

                // The dispatcher's result becomes the task result, which is true only when the
                // files were added.
                return (bool)bl;
            });


        }



    }
}
