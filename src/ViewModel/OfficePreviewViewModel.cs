/*
 * Shows a preview of a converted Office document. When the window loads, the target file is
 * converted to XPS on a worker thread and its fixed document is exposed as Document for a document
 * viewer. If conversion fails, the file is opened externally and the preview window is closed
 * instead. Save copies the target file to a folder chosen by VIP users and sends other users to
 * the purchase window. Both commands need the two-argument constructor, because the parameterless
 * one leaves the task model and window null.
 */
using PDFConverter.Models;
using System.Windows;
using System;
using System.Windows.Xps.Packaging;
using NLog;
using PDFConverter.Utils;
using PDFConverter.Views;
using PDFConverter.Tool.OfficeHelp;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Documents;
using System.Windows.Xps;
using Microsoft.Win32;
using PDFConverter.Helper;
using CommunityToolkit.Mvvm.Input;
using Torlavex;
using Torlavex.AppBase;

namespace PDFConverter.ViewModel
{
    public class OfficePreviewViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        private ConvertTaskModel _convertTaskModel;
        private OfficePreviewWindow _officePreviewWindow;
        private IDocumentPaginatorSource _document;
        private bool _isLoaded;

        /// <summary>
        /// Document the viewer binds to. It is set on the UI thread once XPS conversion succeeds.
        /// </summary>
        public IDocumentPaginatorSource Document
        {
            get { return _document; }
            set { _document = value; OnPropertyChanged("Document"); }
        }
        /// <summary>
        /// False while conversion runs, so the view can show a busy state; set back to true when
        /// loading ends.
        /// </summary>
        public bool IsLoaded
        {
            get { return _isLoaded; }
            set { _isLoaded = value; OnPropertyChanged("IsLoaded"); }
        }

        public RelayCommand LoadedCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }

        public OfficePreviewViewModel()
        {
            LoadedCommand = new RelayCommand(Loaded); ;
            SaveCommand = new RelayCommand(Save);
        }

        public OfficePreviewViewModel(OfficePreviewWindow officePreviewWindow, ConvertTaskModel convertTaskModel)
        {
            _officePreviewWindow = officePreviewWindow;
            _convertTaskModel = convertTaskModel;
            LoadedCommand = new RelayCommand(Loaded); ;
            SaveCommand = new RelayCommand(Save);
        }

        private void Save()
        {

            if (SettingService.Instance.IsVip)
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    RootFolder = System.Environment.SpecialFolder.Desktop,
                    ShowNewFolderButton = true
                };
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string folderPath = dialog.SelectedPath;
                    string fileName = Path.GetFileName(_convertTaskModel.TargetPath);
                    folderPath = Path.Combine(folderPath, fileName);
                    // The destination is passed through GetNewPathForDupes before File.Copy, which
                    // throws if the target file already exists.
                    folderPath = FileNameCheckHelper.GetNewPathForDupes(folderPath);
                    File.Copy(_convertTaskModel.TargetPath, folderPath);
                    System.Diagnostics.Process.Start("Explorer", "/select," + folderPath);
                }
            }
            else
            {
                // Non-VIP users get the purchase window instead of a copy, and the first VIP visit
                // is recorded.
                AppManager.Current.Payment.OpenGoodsWindow();
                SettingConfig.SaveFirstVisitVip();
            }
        }

        private async void Loaded()
        {
            IsLoaded = false;
            try
            {
                // Task.Run moves the conversion off the UI thread. Waiting on .Result inside it
                // blocks only the worker thread.
                await Task.Run(() =>
                {
                    string xpsPath = null;
                    if (OfficeToXps.ConvertToXps(_convertTaskModel.TargetPath, ref xpsPath).Result == ConversionResult.Succeeded)
                    {
                        XpsDocument xpsDoc = new XpsDocument(xpsPath, FileAccess.Read);
                        // Document is assigned on the dispatcher because the FixedDocumentSequence
                        // is bound to the UI. The XPS package is closed right after its sequence
                        // has been taken.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            Document = xpsDoc.GetFixedDocumentSequence();
                            xpsDoc.Close();

                        });
                        BelviLixAnalysisManager.TrackCustomEventReport("Preview_Office_File", "转换成XPS文件", "", "Succ");
                    }
                    else
                    {
                        // When XPS conversion fails, the file is opened with its external program
                        // and the preview window is closed on the UI thread.
                        _convertTaskModel.OpenFile();
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            _officePreviewWindow.Close();
                        });
                        BelviLixAnalysisManager.TrackCustomEventReport("Preview_Office_File", "转换成XPS文件", "", "Error");
                    }
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path, including thrown exceptions, so the busy state always
                // clears.
                IsLoaded = true;
            }
        }
    }
}
