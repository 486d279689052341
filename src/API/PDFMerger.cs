/*
 * Builds a merged PDF from one source file on a thread-pool task and reports the result. The
 * IsMultipleIntoOne flag on the PDFMerge view model decides the path. When it is false,
 * PDFMergeHelp.MergePDFMultiplePagesToSingle writes the output using that view model's
 * NumOfMergePages and the task's page selection. When it is true, this method writes nothing and
 * reports completion at once with the computed path. Success raises the use count for non-VIP
 * users.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// PDF合并处理API
    /// </summary>
    internal class PDFMerger : ConvertAPIBase
    {
        public PDFMerger(PDFConvertArg arg) : base(arg)
        {
        }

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

                    string savePath = PDFConvertArg.SavePath;
                    string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(PDFConvertArg.FileFullPath);
                    string saveExt = PDFConvertArg.OutPutExtension;

                    bool isMultipe = ViewModelLocator.Instance.PDFMerge.IsMultipleIntoOne;

                    // The output is always ".pdf", whatever OutPutExtension says; for SavePath
                    // "D:\out" and source "a.docx" the candidate is "D:\out\a.pdf" before
                    // GetNewPathForDupes.
                    string outFilePath = FileNameCheckHelper.GetNewPathForDupes(savePath + "\\" + fileNameWithoutExtension + ".pdf");

                    if (!isMultipe)
                    {
                        if (!await PDFMergeHelp.MergePDFMultiplePagesToSingle(PDFConvertArg.FileFullPath, outFilePath, ViewModelLocator.Instance.PDFMerge.NumOfMergePages, PDFConvertArg.SelectPageModel))
                        {
                            // A false result from the helper is reported straight from the worker
                            // thread, and the method returns before the success block and the
                            // use-count increment.
                            GetProgressModel(true, false, "", "合并失败");
                            return;
                        }
                    }

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        //完成进度
                        GetProgressModel(true, true, outFilePath);
                        if (!SettingService.Instance.IsVip)
                        {
                            int useCount = ViewModelLocator.Instance.Main.GetUseCount();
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
            });
        }
    }
}
