/*
 * Renders PDF pages to image files on a pool thread with ImageHelp.PDFToImages. It passes the
 * selected page indexes (null when there is no selection model), the output extension and the
 * password. The outcome is reported on the UI thread, and success passes the save folder rather
 * than a single file.
 */
using PDFConverter.Helper;
using PDFConverter.ViewModels;
using System;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// PDF转图片处理API: the selected pages (all when none are selected, so a free user's page
    /// limit carries over) into the task's own folder as "&lt;name&gt;_&lt;page&gt;.&lt;ext&gt;".
    /// </summary>
    internal class PDF2ImageConverter : ConvertAPIBase
    {
        public PDF2ImageConverter(PDFConvertArg arg) : base(arg)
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

                    // count is the number of images written. A null SelectPageModel sends null as
                    // the page selection.
                    int count = await ImageHelp.PDFToImages(PDFConvertArg.FileFullPath, PDFConvertArg.SavePath, PDFConvertArg.FileNameWithoutExtension,
                        PDFConvertArg.SelectPageModel?.PdfPageSelectIndex, PDFConvertArg.OutPutExtension, PDFConvertArg.userPassword);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Writing zero images is a failure even when no exception was thrown.
                        if (count == 0)
                        {
                            GetProgressModel(true, false, "", "没有可转换的页面");
                            return;
                        }
                        //完成进度
                        GetProgressModel(true, true, PDFConvertArg.SavePath);
                        // Only a success with at least one image adds to a non-VIP user's use
                        // count.
                        if (!SettingService.Instance.IsVip)
                        {
                            int useCount = ViewModelLocator.Instance.Main.GetUseCount();
                            ViewModelLocator.Instance.Main.SetUseCount(++useCount);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Errors such as a wrong password or an unreadable file arrive here, and their
                    // message becomes the failure reason.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        GetProgressModel(true, false, "", ex.Message);
                    });
                }
            });
        }
    }
}
