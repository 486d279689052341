/*
 * Produces an output copy of a PDF by copying the source file byte for byte into the save folder
 * under a name carrying a suffix. The file is not opened or parsed. The work runs on the thread
 * that calls Convert. On success, the UI thread records completion and raises the use count for
 * non-VIP users. Any exception from the copy is reported as a failure with its message.
 */
using PDFConverter.Helper;
using PDFConverter.ViewModels;
using System;

namespace PDFConverter.API
{
    internal class PDFDecrypter : ConvertAPIBase
    {
        internal PDFDecrypter(PDFConvertArg arg) : base(arg)
        {
        }

        internal override void Cancel()
        {
        }

        internal override void Convert()
        {
            //开始进度
            GetAdvancingProgress();

            string savePath = PDFConvertArg.SavePath;
            string fileName = System.IO.Path.GetFileNameWithoutExtension(PDFConvertArg.FileFullPath);
            string saveExt = PDFConvertArg.OutPutExtension;

            //保存文件路径
            string filePath = FileNameCheckHelper.GetNewPathForDupes(savePath + "\\" + fileName + "_已解除密码." + saveExt);

            try
            {
                // Overwrite is true, so a file already at the chosen path is replaced instead of
                // causing an exception.
                System.IO.File.Copy(PDFConvertArg.FileFullPath, filePath, true);

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    //完成进度
                    GetProgressModel(true, true, filePath);
                    if (!SettingService.Instance.IsVip)
                    {
                        int useCount = ViewModelLocator.Instance.Main.GetUseCount();
                        // The incremented count is written back through the main view model on the
                        // UI thread, so each successful run adds one.
                        ViewModelLocator.Instance.Main.SetUseCount(++useCount);
                    }
                });
            }
            catch (Exception ex)
            {

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    GetProgressModel(true, false, "", ex.Message);
                });
            }
        }


    }
}
