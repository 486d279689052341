/*
 * Turns one image into a PDF on a pool thread. ImageHelp.PictureToPDF gets the task's rotation
 * angle and the page direction, size and margins from the shared ToPDFTaskViewModel. The outcome
 * is reported on the UI thread, and each success adds one to a non-VIP user's use count.
 */
using PDFConverter.Helper;
using PDFConverter.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// 图片转PDF处理API: one image into "&lt;name&gt;.pdf" (numbered when taken), turned by the task's
    /// angle, with the page direction, size and margins chosen on the to-PDF page.
    /// </summary>
    internal class Image2PDF : ConvertAPIBase
    {
        public Image2PDF(PDFConvertArg arg) : base(arg)
        {
        }

        /// <summary>
        /// There is nothing to stop, so a conversion that has started always runs to its end.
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

                    string outFilePath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(PDFConvertArg.SavePath, PDFConvertArg.FileNameWithoutExtension + ".pdf"));
                    // The settings are read when the conversion runs, not when the task was
                    // queued, so changes made in the meantime apply.
                    var setting = ViewModelLocator.Instance.ToPDFTaskViewModel;
                    // Maps each image path to its angle; here it holds only this task's image.
                    var images = new Dictionary<string, int> { { PDFConvertArg.FileFullPath, PDFConvertArg.RotateAngle } };
                    var result = await ImageHelp.PictureToPDF(images, outFilePath, setting.PDFDirection, setting.PDFSize, setting.PDFMargins);

                    // Item1 is the success flag and Item2 the failure reason. Both end events are
                    // raised on the UI thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (!result.Item1)
                        {
                            GetProgressModel(true, false, "", result.Item2);
                            return;
                        }
                        //完成进度
                        GetProgressModel(true, true, outFilePath);
                        // The use count goes up only after a successful conversion, and only for
                        // non-VIP users.
                        if (!SettingService.Instance.IsVip)
                        {
                            int useCount = ViewModelLocator.Instance.Main.GetUseCount();
                            ViewModelLocator.Instance.Main.SetUseCount(++useCount);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // An exception from any step, including path selection or reading the
                    // settings, is reported as a failure on the UI thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        GetProgressModel(true, false, "", ex.Message);
                    });
                }
            });
        }
    }
}
