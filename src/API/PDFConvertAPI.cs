using Newtonsoft.Json;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Qiniu;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// 文档转换API (Office/OFD/CAD/HTML to PDF at doc2pdf, PDF to Word/Excel/PPT/TXT at pdf2doc):
    /// uploads the input to Qiniu (APIHelp.UpdateToQiNiuCloud), asks the conversion service at ConvertURL to convert the uploaded
    /// file (src = its link, type = Arg_Type), polls the task by its token until it ends, and
    /// downloads the result as "&lt;name&gt;.&lt;OutPutExtension&gt;" (numbered when taken) into the
    /// save folder. Convert returns at once; the task runs on a pool thread, which raises the events.
    /// </summary>
    internal class PDFConvertAPI : ConvertAPIBase
    {
        internal const string UploadFailedReason = "文件上传失败";
        internal const string RequestFailedReason = "转换服务请求失败";
        internal const string ConvertFailedReason = "文件转换失败";
        internal const string DownloadFailedReason = "转换结果下载失败";
        internal const string CancelledReason = "转换已取消";

        /// <summary>
        /// The task is given up after this many polls, one a second.
        /// </summary>
        private const int MaxPollCount = 600;
        private const int RequestTimeout = 30000;

        private volatile bool isCancelled;

        public PDFConvertAPI(PDFConvertArg arg) : base(arg)
        {
        }

        public PDFConvertAPI(PDFConvertArg arg, Action<int, float> processChanged, Action<int, string> completed, Action<int, string> failed)
            : base(arg, processChanged, completed, failed)
        {
        }

        internal override void Cancel()
        {
            isCancelled = true;
        }

        internal override void Convert()
        {
            Task.Run(() =>
            {
                //开始进度
                GetAdvancingProgress();
                string targetPath = "";
                string failedReason;
                try
                {
                    failedReason = ConvertFile(out targetPath);
                }
                catch (Exception ex)
                {
                    failedReason = ex.Message;
                }
                //完成进度
                GetProgressModel(true, failedReason == null, targetPath, failedReason);
            });
        }

        /// <summary>
        /// The file that is uploaded; SplitPDF2Document cuts the selected pages out first.
        /// </summary>
        protected virtual string GetUploadFilePath()
        {
            return PDFConvertArg.FileFullPath;
        }

        /// <summary>
        /// Drops what GetUploadFilePath made.
        /// </summary>
        protected virtual void CleanUp(string uploadFilePath)
        {
        }

        /// <returns>null on success, otherwise the reason of the failure</returns>
        private string ConvertFile(out string targetPath)
        {
            targetPath = "";
            string uploadFilePath = GetUploadFilePath();
            string fileUrl;
            try
            {
                //上传文件: the link comes back escaped for the query
                fileUrl = APIHelp.UpdateToQiNiuCloud(uploadFilePath == PDFConvertArg.FileFullPath
                    ? PDFConvertArg
                    : new PDFConvertArg { FileFullPath = uploadFilePath, ConvertType = PDFConvertArg.ConvertType });
            }
            finally
            {
                CleanUp(uploadFilePath);
            }
            if (string.IsNullOrEmpty(fileUrl))
            {
                return UploadFailedReason;
            }

            //提交转换
            var param = new NameValueCollection
            {
                { "src", fileUrl },
                { "type", PDFConvertArg.Arg_Type },
            };
            BaiduAPIHelepr.PdfMsg msg = Request(param);
            if (msg?.result == null || string.IsNullOrEmpty(msg.result.token))
            {
                return msg == null ? RequestFailedReason : FailedReason(msg.msg);
            }
            string token = msg.result.token;

            //查询进度
            for (int i = 0; i < MaxPollCount; i++)
            {
                if (isCancelled)
                {
                    return CancelledReason;
                }
                msg = Request(new NameValueCollection { { "token", token } });
                if (msg?.result == null)
                {
                    return msg == null ? RequestFailedReason : FailedReason(msg.msg);
                }
                switch (msg.result.status)
                {
                    case "success":
                        //下载结果
                        string resultUrl = string.IsNullOrEmpty(msg.result.fileurl) ? msg.result.pdfurl : msg.result.fileurl;
                        targetPath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(PDFConvertArg.SavePath,
                            string.Format("{0}.{1}", PDFConvertArg.FileNameWithoutExtension, PDFConvertArg.OutPutExtension)));
                        return Download(resultUrl, targetPath) ? null : DownloadFailedReason;
                    case "failed":
                        return FailedReason(msg.msg);
                }
                Thread.Sleep(1000);
            }
            return ConvertFailedReason;
        }

        private static string FailedReason(string serviceMessage)
        {
            return string.IsNullOrEmpty(serviceMessage) ? ConvertFailedReason : ConvertFailedReason + ": " + serviceMessage;
        }

        /// <summary>
        /// GET ConvertURL with param; null when the service can't be reached or answers no JSON.
        /// </summary>
        private BaiduAPIHelepr.PdfMsg Request(NameValueCollection param)
        {
            var builder = new StringBuilder(PDFConvertArg.ConvertURL);
            for (int i = 0; i < param.Count; i++)
            {
                builder.Append(i == 0 ? "?" : "&").AppendFormat("{0}={1}", param.GetKey(i), param[i]);
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(builder.ToString());
                request.Method = "GET";
                request.Timeout = RequestTimeout;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return JsonConvert.DeserializeObject<BaiduAPIHelepr.PdfMsg>(reader.ReadToEnd());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool Download(string url, string targetPath)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = RequestTimeout;
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var file = File.Create(targetPath))
                {
                    stream.CopyTo(file);
                }
                return true;
            }
            catch (Exception)
            {
                if (File.Exists(targetPath))
                {
                    File.Delete(targetPath);
                }
                return false;
            }
        }
    }
}
