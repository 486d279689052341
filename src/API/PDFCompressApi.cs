/*
 * Compresses a PDF on a pool thread with PDFGeneralHelp.CompressPDF, opening it with the task's
 * password and writing to a free path in the save folder. The outcome is reported on the UI
 * thread, and each success adds one to a non-VIP user's use count.
 */
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// PDF压缩处理API: writes the compressed copy as "&lt;name&gt;.pdf" (numbered when taken) in the
    /// save folder.
    /// </summary>
    internal class PDFCompressApi : ConvertAPIBase
    {
        public PDFCompressApi(PDFConvertArg arg) : base(arg)
        {
        }

        /// <summary>
        /// There is nothing to stop, so a started compression always runs to its end.
        /// </summary>
        internal override void Cancel()
        {
        }

        internal override void Convert()
        {
            Task.Run(async () =>
            {
                try
                {
                    //开始进度
                    GetAdvancingProgress();

                    // For example, SavePath "D:\out" and name "a" give "D:\out\a.pdf" when that
                    // file is free.
                    string outFilePath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(PDFConvertArg.SavePath, PDFConvertArg.FileNameWithoutExtension + ".pdf"));
                    // No return value is checked, so only an exception marks a failure.
                    await PDFGeneralHelp.CompressPDF(PDFConvertArg.FileFullPath, outFilePath, PDFConvertArg.userPassword);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        //完成进度
                        GetProgressModel(true, true, outFilePath);
                        // The use count goes up after success and only for non-VIP users.
                        if (!SettingService.Instance.IsVip)
                        {
                            int useCount = ViewModelLocator.Instance.Main.GetUseCount();
                            ViewModelLocator.Instance.Main.SetUseCount(++useCount);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // The exception message becomes the reason, and no output path is reported.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        GetProgressModel(true, false, "", ex.Message);
                    });
                }
            });
        }
    }
}
