/*
 * Splits a PDF into several files in the save folder, on a thread-pool task, using one of four
 * page-selection modes. FixedPointSplit cuts the file after the listed pages. SelectByPage writes
 * one file per listed page or range. SplitEveryNPages and the default single-page mode are left to
 * PDFSpitHelp. The two list-based modes fail only when the list is blank. Entries they cannot use
 * are skipped silently, and every other successful run raises the use count for non-VIP users.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Services;
using PDFConverter.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// PDF拆分处理API
    /// </summary>
    internal class PDFSpliter : ConvertAPIBase
    {
        public PDFSpliter(PDFConvertArg arg) : base(arg)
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
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(PDFConvertArg.FileFullPath);
                    string saveExt = PDFConvertArg.OutPutExtension;

                    string filePath = PDFConvertArg.FileFullPath;
                    int totalPage = PDFConvertArg.TotalPage;

                    // When the source is missing, a message box is shown and a failure is also
                    // recorded before returning.
                    if (!File.Exists(filePath))
                    {
                        CommonMessageBox.Show($"找不到{filePath}文件", Views.ToolView.CommonMessageBoxIcon.Prompt, "确定", "", false);
                        GetProgressModel(true, false, "", $"找不到{filePath}文件");
                        return;
                    }

                    string selectRange = PDFConvertArg.SelectPageModel.SelectRange;
                    bool result = false;

                    if (PDFConvertArg.SelectPageModel.PageSelect == PageSelectEnum.FixedPointSplit)
                    {
                        if (!string.IsNullOrWhiteSpace(selectRange))
                        {
                            // Each entry must be a whole number from 1 to totalPage; anything else
                            // is dropped. With only bad entries, the whole file is written as one
                            // part, 1 to totalPage.
                            string[] pages = selectRange.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            var validPages = new List<int>();
                            foreach (var page in pages)
                            {
                                if (int.TryParse(page, out int num) && num >= 1 && num <= totalPage)
                                {
                                    validPages.Add(num);
                                }
                            }

                            // Adding 1 and totalPage makes the sorted list begin at page 1 and end
                            // at the last page, so the parts cover every page.
                            validPages.Add(1); //第1页之后+页
                            validPages.Add(totalPage);

                            validPages = validPages.Select(x => x).OrderBy(x => x).ToList();

                            // Example with totalPage 10 and "3,5": the list becomes [1,3,5,10] and
                            // the loop writes _1-3, _4-5 and _6-10, because each part starts one
                            // page after the previous end.
                            int start = validPages[0];

                            for (int i = 0; i < validPages.Count - 1; i++)
                            {
                                // Reached when a listed split point equals totalPage: for "10"
                                // with totalPage 10 the list is [1,10,10], part _1-10 is written,
                                // start becomes 11 and the loop stops instead of writing a part
                                // past the end.
                                if (start > totalPage)
                                    break;

                                int end = validPages[i + 1];
                                var extractPath = Path.Combine(savePath, $"{fileName}_{start}-{end}.{saveExt}");
                                PdfExtractorUtility.ExtractPages(filePath, extractPath, start, end);
                                // When page 1 is listed, the list has 1 twice, so the first part
                                // is page 1 alone; for "1,5" with totalPage 10 the parts are _1-1,
                                // _2-5 and _6-10.
                                start = end + 1;
                            }
                            result = true;
                        }
                    }
                    else if (PDFConvertArg.SelectPageModel.PageSelect == PageSelectEnum.SelectByPage)
                    {
                        if (!string.IsNullOrWhiteSpace(selectRange))
                        {
                            string[] pages = selectRange.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var page in pages)
                            {
                                // Empty pieces are removed, so "-3" yields one part and is treated
                                // as page 3, while "4-6" yields two parts and is treated as a
                                // range.
                                var tempParts = page.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                                // The file name uses the entry text as typed, so with totalPage 5
                                // the entry "9" writes page 5 into a file named _9.
                                var extractPath = Path.Combine(savePath, $"{fileName}_{page}.{saveExt}");
                                if (tempParts.Count() == 1)
                                {
                                    if (int.TryParse(tempParts[0], out int num))
                                    {
                                        // A number above totalPage is clamped to the last page,
                                        // and the single page is passed as both start and end.
                                        PdfExtractorUtility.ExtractPages(filePath, extractPath, num > totalPage ? totalPage : num, num > totalPage ? totalPage : num);
                                    }
                                }
                                else if ((tempParts.Count() == 2) && int.TryParse(tempParts[0], out int startPart) && int.TryParse(tempParts[1], out int endPart) && startPart <= endPart)
                                {
                                    // Both ends are clamped separately, so with totalPage 5 the
                                    // range "4-6" extracts pages 4 to 5.
                                    PdfExtractorUtility.ExtractPages(filePath, extractPath, startPart > totalPage ? totalPage : startPart, endPart > totalPage ? totalPage : endPart);
                                }
                            }
                            // Set once the list is non-blank, even if every entry was skipped.
                            result = true;
                        }
                    }
                    else if (PDFConvertArg.SelectPageModel.PageSelect == PageSelectEnum.SplitEveryNPages)
                    {
                        // Whether SplitEveryNPages is checked for zero or negative values depends
                        // entirely on the helper.
                        result = await PDFSpitHelp.SplitPDFOneCopyPerNPages(filePath, savePath, PDFConvertArg.SelectPageModel.SplitEveryNPages);
                    }
                    else
                    {
                        //单页拆分 
                        result = await PDFSpitHelp.SplitPDFByPage(filePath, savePath);
                    }

                    if (result)
                    {
                        //完成进度
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            GetProgressModel(true, true, savePath);
                            //使用次数加1
                            if (!SettingService.Instance.IsVip)
                            {
                                int useCount = ViewModelLocator.Instance.Main.GetUseCount();
                                ViewModelLocator.Instance.Main.SetUseCount(++useCount);
                            }
                        });

                        return;
                    }
                    // A false result from any mode is reported straight from the worker thread,
                    // while exceptions go through the dispatcher below.
                    GetProgressModel(true, false, "", "拆分文件失败");
                }
                catch (Exception ex)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        GetProgressModel(true, false, "", ex.Message);
                    });
                }


            }).ConfigureAwait(false);
        }
    }
}
