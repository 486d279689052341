using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Models;
using PDFConverter.Views;
using System.IO;
using System.Windows;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The split page: each PDF is cut as its page picker says (PdfPageSelectionWindow).
    /// </summary>
    public class SplitPdfViewModel : PdfPageViewModelBase
    {
        public RelayCommand<ConvertTaskModel> TaskSettingCmd { get; }

        public SplitPdfViewModel()
        {
            ShowConvertType = ConvertType.PDFSplit;
            TaskSettingCmd = new RelayCommand<ConvertTaskModel>(TaskSetting);
        }

        protected override string EventName => "PDF_Split";

        /// <summary>
        /// Opens the page picker of a task and keeps its choice.
        /// </summary>
        protected void TaskSetting(ConvertTaskModel model)
        {
            if (model == null || !File.Exists(model.SourcePath))
                return;
            var window = new PdfPageSelectionWindow(model) { Owner = Application.Current.MainWindow };
            if (window.ShowDialog() == true)
            {
                model.SelectPageModel = window.GetSelectPage();
            }
        }
    }
}
