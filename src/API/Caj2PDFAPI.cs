/*
 * Converts a CAJ file to PDF through a remote service, with all the work on a pool thread.
 * ConvertFile asks "/api/sts" for an upload key, a token and temporary credentials, and puts the
 * credentials into CAJConvertMacros' static fields before PutObjectSample uploads the file. It
 * then submits the task and polls it about once a second, and on "success" downloads the result
 * into the save folder. Convert wraps all of this between GetAdvancingProgress and a single
 * GetProgressModel call. Cancel only sets a flag that the polling loop reads.
 */
using Newtonsoft.Json;
using PDFConverter.BDOSS;
using PDFConverter.Helper;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PDFConverter.API
{
    /// <summary>
    /// CAJ转PDF at the CAJ service (CAJConvertMacros.CAJ2PDF_DomainName): asks it for an upload key
    /// and temporary storage credentials, uploads the file into its Baidu BOS bucket
    /// (PutObjectSample), submits the task, polls it until it ends, and downloads the PDF (its link
    /// lasts two hours) as "&lt;name&gt;.pdf" (numbered when taken) into the save folder. Convert
    /// returns at once; the task runs on a pool thread, which raises the events.
    /// </summary>
    internal class Caj2PDFAPI : ConvertAPIBase
    {
        /// <summary>
        /// ConvertFile returns one of these strings as the failure reason, or null on success, and
        /// OnConvertFailed passes it on.
        /// </summary>
        internal const string ServiceFailedReason = "CAJ转换服务请求失败";
        internal const string UploadFailedReason = "文件上传失败";
        internal const string ConvertFailedReason = "文件转换失败";
        internal const string DownloadFailedReason = "转换结果下载失败";
        internal const string CancelledReason = "转换已取消";

        /// <summary>
        /// The task is given up after this many polls, one a second.
        /// </summary>
        private const int MaxPollCount = 600;
        /// <summary>
        /// Milliseconds allowed for each POST and for the download, so 30 s each.
        /// </summary>
        private const int RequestTimeout = 30000;

        /// <summary>
        /// Written by Cancel on the caller's thread and read by the pool thread between polls, so
        /// it is volatile.
        /// </summary>
        private volatile bool isCancelled;

        public Caj2PDFAPI(PDFConvertArg arg) : base(arg)
        {
        }

        /// <summary>
        /// The flag is read only while polling, so an upload or download that has started still
        /// runs to its end. It is never reset, so this instance stays cancelled.
        /// </summary>
        internal override void Cancel()
        {
            isCancelled = true;
        }

        internal override void Convert()
        {
            Task.Run(() =>
            {
                // Progress starts before the first network call, so the creeping value shows while
                // the upload key is being requested.
                GetAdvancingProgress();
                string targetPath = "";
                string failedReason;
                try
                {
                    failedReason = ConvertFile(out targetPath);
                }
                catch (Exception ex)
                {
                    // An exception that escapes ConvertFile becomes the failure reason, so each
                    // run raises exactly one end event.
                    failedReason = ex.Message;
                }
                // A null reason means success, and targetPath then names the downloaded PDF.
                GetProgressModel(true, failedReason == null, targetPath, failedReason);
            });
        }

        /// <returns>null on success, otherwise the reason of the failure</returns>
        private string ConvertFile(out string targetPath)
        {
            targetPath = "";
            // The original name is sent as cajname. The object key is a fresh GUID in "N" form (32
            // hex digits) plus ".caj", so each run gets a distinct key.
            string cajName = Path.GetFileName(PDFConvertArg.FileFullPath);

            //获取上传凭证
            CAJResponseModel auth = Post("/api/sts", new CAJJsonModel { cajname = cajName, cajkey = Guid.NewGuid().ToString("N") + ".caj" }, null);
            // A null auth means the POST failed or returned no JSON; a missing cajkey is treated
            // the same way.
            if (auth == null || auth.code != 200 || string.IsNullOrEmpty(auth.cajkey))
            {
                return ServiceFailedReason;
            }
            // These must be set before the upload below. The fields are static, so every instance
            // shares them.
            CAJConvertMacros.accessKeyId = auth.accessKeyId;
            CAJConvertMacros.secretAccessKey = auth.secretAccessKey;
            CAJConvertMacros.securityToken = auth.securityToken;

            //上传文件
            try
            {
                // Any exception from the upload becomes UploadFailedReason, and its message is
                // dropped.
                PutObjectSample.PutFileToBDOSS(PDFConvertArg.FileFullPath, auth.cajkey);
            }
            catch (Exception)
            {
                return UploadFailedReason;
            }

            //提交转换, 查询进度
            var task = new CAJJsonModel { cajkey = auth.cajkey, cajname = cajName };
            // The first state is the answer to the submit itself; later states come from
            // "/api/task" with the same key, name and token.
            CAJResponseModel state = Post("/api/convert", task, auth.token);
            // At most 600 checks about a second apart, roughly ten minutes plus request time.
            for (int i = 0; i < MaxPollCount; i++)
            {
                if (isCancelled)
                {
                    return CancelledReason;
                }
                // A null state (unreachable, or no JSON) counts as a service failure; a reply with
                // another code or no task counts as a conversion failure.
                if (state == null || state.code != 200 || state.task == null)
                {
                    return state == null ? ServiceFailedReason : ConvertFailedReason;
                }
                // Any other status means the task is still running, so the loop sleeps and asks
                // again.
                switch (state.task.taskStatus)
                {
                    case "success":
                        // For example, SavePath "D:\out" and name "report" give
                        // "D:\out\report.pdf" when that file is free.
                        targetPath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(PDFConvertArg.SavePath, PDFConvertArg.FileNameWithoutExtension + ".pdf"));
                        return Download(state.task.pdfDownloadUrl, targetPath) ? null : DownloadFailedReason;
                    case "failed":
                        return ConvertFailedReason;
                }
                Thread.Sleep(1000);
                state = Post("/api/task", task, auth.token);
            }
            // Reached only when all 600 answers reported a running status.
            return ConvertFailedReason;
        }

        /// <summary>
        /// POSTs model as JSON to the CAJ service; null when it can't be reached or answers no JSON.
        /// </summary>
        private static CAJResponseModel Post(string path, CAJJsonModel model, string token)
        {
            try
            {
                // TrimEnd stops a domain that ends in "/" from producing "//api/...".
                var request = (HttpWebRequest)WebRequest.Create(CAJConvertMacros.CAJ2PDF_DomainName.TrimEnd('/') + path);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                request.Timeout = RequestTimeout;
                if (token != null)
                {
                    // Only the submit and poll calls carry the token from "/api/sts"; that first
                    // call passes null and sends no header.
                    request.Headers["token"] = token;
                }
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    // A non-success HTTP status makes GetResponse throw, which lands in the catch
                    // and gives null, just like a network failure.
                    return JsonConvert.DeserializeObject<CAJResponseModel>(reader.ReadToEnd());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Streams the response into targetPath. On any failure it deletes the partly written file,
        /// so no truncated PDF is left, and returns false.
        /// </summary>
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
