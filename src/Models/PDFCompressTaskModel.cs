/*
 * Prepares a PDF compression task. On load it formats the file size for display and, on a worker
 * thread, marks the task loaded and prepared, or failed with the exception message. Its overrides
 * tell the base task model to write a "pdf" file beside the source or into the compression view
 * model's custom folder. The same extension is also passed on as the argument type.
 */
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.Models
{
    public class PDFCompressTaskModel : ConvertTaskModel
    {
        public PDFCompressTaskModel(string sourcePath, string decryptFilePath) : base(sourcePath)
        {
            DecryptFilePath = decryptFilePath;
        }

        internal override void LoadFile()
        {
            base.LoadFile();
            LoadAttributes();
        }

        internal override void LoadAttributes()
        {
            // This runs on a thread-pool thread, so LoadState and ExecuteState change after
            // LoadAttributes has already returned; callers can't assume they are set yet.
            Task.Run(() =>
            {
                FileSizeDisplay = Helper.Helper.FileSize2String(FileSize);

                try
                {
                    LoadState = LoadState.Loaded;
                    //文件加载完立即进入准备状态
                    ExecuteState = ExecuteState.Prepared;
                }
                catch(Exception exception)
                {
                    LoadState = LoadState.Failed;
                    LoadFailedReason = exception.Message;
                }
            });


        }



        protected override string GetSavePath()
        {
            string savePath = Path.GetDirectoryName(this.SourcePath);

            var viewModel = ViewModelLocator.Instance.PDFCompressVM;
            if (!viewModel.IsOutputOriginalPath)
            {
                savePath = viewModel.OutputCustomPath;
            }
            return savePath;
        }

        protected override string GetSaveExtension()
        {
            return "pdf";
        }

        protected override string GetArgType()
        {
            return GetSaveExtension();
        }
    }
}
