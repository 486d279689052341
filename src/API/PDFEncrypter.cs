/*
 * Writes a password-protected copy of a PDF with iTextSharp, on a thread-pool task. The file is
 * rebuilt page by page through PdfCopy into a new file in the save folder. The user password set
 * on the task is used as both the user and the owner password. A missing password, or any
 * exception, is reported as a failure. The finally block closes the document and the reader and
 * disposes the stream, whatever the outcome.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Helper;
using PDFConverter.ViewModels;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    internal class PDFEncrypter : ConvertAPIBase
    {
        internal PDFEncrypter(PDFConvertArg arg) : base(arg)
        {
        }

        internal override void Cancel()
        {
        }

        internal override void Convert()
        {
            Task.Run(() =>
            {
                PdfReader pdfReader = null;
                Document document = null;
                FileStream fileStream = null;
                try
                {
                    //开始进度
                    GetAdvancingProgress();


                    // Checked before any file is opened or created, so an empty password leaves no
                    // output behind; this failure is reported straight from the worker thread.
                    if (string.IsNullOrEmpty(PDFConvertArg.userPassword))
                    {
                        GetProgressModel(true, false, "", "未设置密码");
                        return;
                    }

                    //加密文件
                    string savePath = PDFConvertArg.SavePath;
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(PDFConvertArg.FileFullPath);
                    string saveExt = PDFConvertArg.OutPutExtension;

                    //保存文件路径
                    string filePath = FileNameCheckHelper.GetNewPathForDupes(savePath + "\\" + fileName + "已加密." + saveExt);


                    pdfReader = new PdfReader(PDFConvertArg.FileFullPath);
                    // The output page size is taken from page 1 only; PdfCopy imports each page
                    // with its own size when the page is added.
                    document = new Document(pdfReader.GetPageSize(1));
                    fileStream = new FileStream(filePath, FileMode.Create);

                    PdfCopy pdfCopy = new PdfCopy(document, fileStream);

                    // This must be set before document.Open. The first argument true selects
                    // 128-bit encryption, and 2068 is passed through unchanged as the permissions
                    // value.
                    pdfCopy.SetEncryption(true, PDFConvertArg.userPassword, PDFConvertArg.userPassword, 2068);

                    // PdfCopy can only import and add pages once the document is open.
                    document.Open();

                    // iTextSharp numbers pages from 1, so the loop runs from 1 through
                    // NumberOfPages inclusive.
                    for (int page = 1; page <= pdfReader.NumberOfPages; page++)
                    {
                        PdfImportedPage importedPage = pdfCopy.GetImportedPage(pdfReader, page);

                        pdfCopy.AddPage(importedPage);
                    }

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        //完成进度
                        GetProgressModel(true, true, filePath);
                        if (!SettingService.Instance.IsVip)
                        {
                            int useCount = ViewModelLocator.Instance.Main.GetUseCount();
                            ViewModelLocator.Instance.Main.SetUseCount(++useCount);
                        }
                    });

                    return;
                }
                catch (Exception ex)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        GetProgressModel(true, false, "", ex.Message);
                    });

                    return;
                }
                finally
                {
                    try
                    {
                        // Each close has its own empty catch, so an error while closing the
                        // document does not stop the reader from being closed or the stream from
                        // being disposed.
                        if (document != null)
                        {
                            // The document is closed before the reader, while the pages imported
                            // from the reader can still be read to finish the output.
                            document.Close();
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (pdfReader != null)
                        {
                            pdfReader.Close();
                        }
                    }
                    catch
                    {
                    }

                    if (fileStream != null)
                    {
                        fileStream.Dispose();
                    }
                }
            });
        }

    }
}
