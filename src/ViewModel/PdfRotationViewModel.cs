/*
 * Gives the rotate page a per-task settings command. The command opens the rotation picker for one
 * task and stores the angles it returns on that task.
 */
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Models;
using PDFConverter.Views;
using System.IO;
using System.Windows;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The rotate page: each PDF's pages turn as set in PdfRotationPageSelect.
    /// </summary>
    public class PdfRotationViewModel : PdfPageViewModelBase
    {
        public RelayCommand<ConvertTaskModel> TaskSettingCmd { get; }

        public PdfRotationViewModel()
        {
            ShowConvertType = ConvertType.PDFRotate;
            TaskSettingCmd = new RelayCommand<ConvertTaskModel>(TaskSetting);
        }

        protected override string EventName => "PDF_Rotate";

        private void TaskSetting(ConvertTaskModel model)
        {
            // A task whose source file is gone opens no window.
            if (model == null || !File.Exists(model.SourcePath))
                return;
            var window = new PdfRotationPageSelect(model) { Owner = Application.Current.MainWindow };
            // Only an OK result replaces PdfPageRotateList; a cancel keeps the earlier angles.
            if (window.ShowDialog() == true)
            {
                model.PdfPageRotateList = window.GetRotationList();
            }
        }
    }
}
