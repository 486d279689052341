/*
 * Rotates the pages of a PDF on a thread-pool task, using the rotation list on the task, and
 * writes the result to a ".pdf" file in the save folder. Only an exception from the rotation call
 * is caught and reported as a failure. If PdfRotation returns false, no completion or failure is
 * reported. This operation does not change the use count.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Services;
using System;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// PDF旋转处理API
    /// </summary>
    internal class PDFRotate : ConvertAPIBase
    {
        public PDFRotate(PDFConvertArg arg) : base(arg)
        {
        }

        internal override void Cancel()
        {
        }


        internal override void Convert()
        {
            Task.Run(async () =>
            {
                //开始进度
                GetAdvancingProgress();

                // These steps sit outside the try, so an exception here is not reported through
                // GetProgressModel.
                string savePath = PDFConvertArg.SavePath;
                string fileName = System.IO.Path.GetFileNameWithoutExtension(PDFConvertArg.FileFullPath);

                string outFilePath = FileNameCheckHelper.GetNewPathForDupes(savePath + "\\" + fileName + ".pdf");

                string filePath = PDFConvertArg.FileFullPath;
                try
                {
                    if (await PDFRotationHelp.PdfRotation(filePath, outFilePath, PDFConvertArg.PdfPageRotateList))
                    {
                        //完成进度
                        GetProgressModel(true, true, outFilePath);
                    }


                }
                catch (Exception ex)
                {
                    GetProgressModel(true, false, "", ex.Message);
                }
            });
        }
    }
}
