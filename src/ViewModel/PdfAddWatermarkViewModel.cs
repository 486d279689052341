using HandyControl.Controls;
using HandyControl.Tools.Extension;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.Views;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The watermark page: the watermark set in PdfSetWatermark goes onto every started PDF
    /// (ConvertTaskModel hands WaterToolModel to the worker).
    /// </summary>
    public class PdfAddWatermarkViewModel : PdfPageViewModelBase
    {
        public PdfAddWatermarkViewModel()
        {
            ShowConvertType = ConvertType.PDFAddWatermark;
        }

        protected override string EventName => "PDF_Add_Watermark";

        public PDFWaterToolModel WaterToolModel { get; set; }

        protected override ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            return new PDFAddWaterTaskModel(fileInfo.FullName, decryptFilePath)
            {
                ConvertType = ConvertType.PDFAddWatermark
            };
        }

        /// <summary>
        /// The watermark dialog comes first; a cancel there starts nothing.
        /// </summary>
        protected override async Task<bool> PassLimitAsync()
        {
            var result = Dialog.Show<PdfSetWatermark>("MainWindow").Initialize<SetWaterMarkViewModel>(v =>
            {
                v.TaskModel = null;
                v.SureDelegate = (model, task) => WaterToolModel = model;
            });
            if (await result.GetResultAsync<bool>() != true)
                return false;
            return await base.PassLimitAsync();
        }
    }
}
