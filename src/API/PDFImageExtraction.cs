/*
 * Pulls the images out of selected pages of a PDF into the save folder, on a thread-pool task. The
 * selected pages are first exported by PdfExtractorUtility.ExportPages into an intermediate PDF in
 * that folder. PDFGeneralHelp.PDFExtractImages then extracts the images from that PDF, using the
 * file extension chosen in the image-extraction view model. If no image is found, the whole save
 * folder is deleted and the user is told. In every other successful case, the folder is reported
 * as the output.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Services;
using PDFConverter.ViewModels;
using PDFConverter.Views;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace PDFConverter.API
{
    internal class PDFImageExtraction : ConvertAPIBase
    {
        public PDFImageExtraction(PDFConvertArg arg) : base(arg)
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
                    string inExt = System.IO.Path.GetExtension(PDFConvertArg.FileFullPath);
                    string saveExt = PDFConvertArg.OutPutExtension;

                    // The intermediate PDF keeps the source's own extension; for SavePath "D:\out"
                    // and source "a.pdf" the candidate is "D:\out\a.pdf", which is then passed
                    // through GetNewPathForDupes and LegalPath.
                    string outFilePath = FileNameCheckHelper.GetNewPathForDupes(savePath + "\\" + fileName + inExt);
                    outFilePath = outFilePath.LegalPath();

                    string sourcefilePath = PDFConvertArg.FileFullPath;
                    int totalPage = PDFConvertArg.TotalPage;

                    // When the source is missing, a message box is shown and a failure is also
                    // recorded, so the user is told twice.
                    if (!File.Exists(sourcefilePath))
                    {
                        CommonMessageBox.Show($"找不到{sourcefilePath}文件", Views.ToolView.CommonMessageBoxIcon.Prompt, "确定", "", false);
                        GetProgressModel(true, false, "", $"找不到{sourcefilePath}文件");
                        return;
                    }

                    if (PDFConvertArg.SelectPageModel.PdfPageSelectIndex.Count >= 0)
                    {
                        try
                        {
                            string outFile = FileNameCheckHelper.GetNewPathForDupes(PDFConvertArg.SavePath + ".pdf").LegalPath();

                            //文件摘取

                            PdfExtractorUtility.ExportPages(sourcefilePath, outFilePath, PDFConvertArg.SelectPageModel.PdfPageSelectIndex, ConvertType.PDFImageExtraction);


                            //抽取图片到对应文件夹
                            int count = await PDFGeneralHelp.PDFExtractImages(outFilePath, savePath, ViewModelLocator.Instance.PdfImageExtractionVM.SaveFileExtension);

                            try
                            {
                                //删除掉空的文件夹
                                if (count == 0)
                                {
                                    // The delete is recursive, so everything in savePath goes,
                                    // including the intermediate PDF exported above. When images
                                    // are found, that intermediate PDF stays in the folder next to
                                    // them.
                                    Directory.Delete(savePath, true);

                                    // Errors from the delete or from this message box are
                                    // swallowed by the empty catch, and the run is still reported
                                    // as complete below.
                                    CommonMessageBox.Show($"{sourcefilePath} 文件中未检测出图片", Views.ToolView.CommonMessageBoxIcon.Prompt, "确定", "", false);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            //完成进度
                            GetProgressModel(true, true, savePath);
                            return;

                        }
                        catch (Exception ex)
                        {
                            // Failures in the export or extraction step are reported straight from
                            // the worker thread, while the outer catch goes through the
                            // dispatcher.
                            GetProgressModel(true, false, "", ex.Message);
                            return;
                        }
                    }
                    GetProgressModel(true, false, "", "文件页码为0");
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
