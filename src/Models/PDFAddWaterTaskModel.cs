/*
 * Sets up a conversion task for watermarking. It keeps a decrypted copy's path for Execute to
 * prefer, and writes PDF output either beside the source or to a custom folder chosen on the
 * watermark view. After the base load, it marks the file as loaded and ready on a background task.
 */
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Pdf.Wpf;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using PdfSharp.Pdf.IO;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.Models
{
    public class PDFAddWaterTaskModel : ConvertTaskModel
    {
        public PDFAddWaterTaskModel(string sourcePath, string decryptFilePath) : base(sourcePath)
        {
            // Execute uses this path instead of SourcePath only when the file exists.
            this.DecryptFilePath = decryptFilePath;
            this.APIUrl = "http://pdf2doc.market.alicloudapi.com/v1/convert";
        }
        internal override void LoadFile()
        {
            base.LoadFile();
            this.LoadAttributes();
        }
        internal override void LoadAttributes()
        {
            //如果加载失败则添加异常
            Task.Run(() =>
            {
                try
                {
                    // Both states are set on a thread-pool thread, so property-change handlers run
                    // off the UI thread.
                    LoadState = LoadState.Loaded;
                    ExecuteState = ExecuteState.Prepared;
                }
                catch (Exception ex)
                {
                    LoadState = LoadState.Failed;
                    LoadFailedReason = ex.Message;
                }
            });
        }

        protected override string GetSavePath()
        {
            var path = Path.GetDirectoryName(this.SourcePath);
            var view = ViewModelLocator.Instance.PDFAddWaterMark;
            // The custom folder replaces the source folder when the view is not set to write
            // output beside the original.
            if (!view.IsOutputOriginalPath)
            {
                path = view.OutputCustomPath;
            }
            return path;
        }

        protected override string GetSaveExtension()
        {
            var saveExtension = "pdf";
            var view = ViewModelLocator.Instance.PDFToTaskViewModel;
            if (this.ConvertType == ConvertType.PDFAddWatermark)
            {
                saveExtension = "pdf";
            }
            return saveExtension;
        }

        protected override string GetArgType()
        {
            // The arg type is the same value as the extension, which is always "pdf".
            return this.GetSaveExtension();
        }
    }
}
