using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using PDFConverter.Helper;
using PDFConverter.Models;
using System;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The custom watermark dialog (PdfSetWatermark, shown by Dialog.Show on the main window):
    /// Sure hands the watermark to SureDelegate and closes with true, Cancel closes with false.
    /// </summary>
    public class SetWaterMarkViewModel : ObservableObject, IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        /// <summary>
        /// The task the watermark is for; null for all tasks of the page.
        /// </summary>
        public ConvertTaskModel TaskModel { get; set; }

        public Action<PDFWaterToolModel, ConvertTaskModel> SureDelegate { get; set; }

        public PDFWaterToolModel WaterToolModel { get; } = new PDFWaterToolModel { Opacity = 0.3f };

        public RelayCommand SureCommand { get; }
        public RelayCommand CancelCommand { get; }

        public SetWaterMarkViewModel()
        {
            SureCommand = new RelayCommand(Sure);
            CancelCommand = new RelayCommand(Cancel);
        }

        private void Sure()
        {
            SureDelegate?.Invoke(WaterToolModel, TaskModel);
            Result = true;
            CloseAction?.Invoke();
        }

        private void Cancel()
        {
            Result = false;
            CloseAction?.Invoke();
        }
    }
}
