/*
 * Wraps the app's outbound calls. Two GET helpers append a query string to a URL, send the request
 * synchronously and return the body text. Two upload helpers pass a file to cloud upload managers
 * taken from the main view model and block until the upload task ends. A region check reports
 * whether the current region is outside CN. None of the methods throws to its caller: each turns
 * failure into an empty string, null or false.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using PDFConverter.Enums;
using static PDFConverter.Qiniu.BaiduAPIHelepr;
using PDFConverter.Tool.Utils;
using PDFConverter.ViewModels;

namespace PDFConverter.API
{
    class APIHelp
    {
        /// <summary>
        /// 获取数据返回结果
        /// </summary>
        public static string GetHttpResponse(String url, NameValueCollection param, int Timeout, String Headers,string host = null)
        {
            // Stays empty unless the whole body is read; any failure while sending or reading
            // resets it to empty, so a caller sees a failed call the same way as an empty body.
            string str = string.Empty;
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            if (param.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (string key in param.Keys)
                {
                    if (i > 0)
                    {
                        builder.Append("&");
                    }
                    builder.AppendFormat("{0}={1}", key, param[key]);
                    i++;
                }
            }
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(builder.ToString());
            req.Method = "GET";
            req.ContentType = "application/json; charset=utf-8";
            // Timeout is in milliseconds, as HttpWebRequest counts it.
            req.Timeout = Timeout;
            // The Host header is only overridden when a value is given; otherwise it comes from
            // the URL.
            if (host != null)
            {
                req.Host = host;
            }
            // The caller's string is sent unchanged as the X-Bce-Signature header.
            req.Headers["X-Bce-Signature"] = Headers;
            Stream stream = null;

            try
            {
                // GetResponse blocks the calling thread; an error status code also throws here and
                // lands in the catch.
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                stream = rsp.GetResponseStream();
                using (StreamReader myStreamReader = new StreamReader(stream))
                {
                    str = myStreamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                str = string.Empty;
            }
            finally
            {
                //关闭
                if (stream != null)
                    stream.Close();
            }
            return str;
        }

        /// <summary>
        /// get
        /// </summary>
        public static string AliGetHttpResponse(string url, NameValueCollection param, int Timeout)
        {
            // Same query building and read-or-empty handling as GetHttpResponse; only the headers
            // differ, with a fixed Authorization header in place of the signature and Host.
            string str = string.Empty;
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            if (param.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (string key in param.Keys)
                {
                    if (i > 0)
                    {
                        builder.Append("&");
                    }
                    builder.AppendFormat("{0}={1}", key, param[key]);
                    i++;
                }
            }
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(builder.ToString());
            req.Method = "GET";
            req.ContentType = "application/json; charset=utf-8";
            req.Timeout = Timeout;
            req.Headers.Add("Authorization","APPCODE <APP_CODE>");
            Stream stream = null;

            try
            {
                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                stream = rsp.GetResponseStream();
                using (StreamReader myStreamReader = new StreamReader(stream))
                {
                    str = myStreamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                str = string.Empty;
            }
            finally
            {
                //关闭
                if (stream != null)
                    stream.Close();
            }
            return str;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        public static string UpdateToQiNiuCloud(PDFConvertArg arg)
        {
            try
            {
                // The upload manager comes from the shared main view model, so the locator must be
                // set up before this is called.
                var manage = ViewModelLocator.Instance.Main.QiniuYunManage;
                var uploadTask = manage.AsyncUploadFile(arg.FileFullPath, arg.ConvertType);

                try
                {
                    // The exception from Wait is swallowed here, but reading Result on a faulted
                    // task throws again into the outer catch, so a failed upload still reaches the
                    // reporting branch.
                    uploadTask.Wait();
                }
                catch (Exception)
                {

                }
                // The upload reply is JSON whose key field names the stored object; that key
                // becomes an access URL, escaped with EscapeDataString so it can sit inside
                // another URL's query.
                var uploadResult = Newtonsoft.Json.JsonConvert.DeserializeObject<UploadMsgModel>(uploadTask.Result);
                var key = uploadResult.key;

                return Uri.EscapeDataString(manage.GetAecsssUrl(key));
            }
            catch (Exception e)
            {
                // Only the two Word/PDF conversion types are reported, with the first matching
                // cause: missing local file, then no internet, then the exception message. Every
                // type returns null.
                if (arg.ConvertType == ConvertType.Word2PDF || arg.ConvertType == ConvertType.PDF2Word)
                {

                    if (!File.Exists(arg.FileFullPath))
                    {
                        LimitToast.BelviLixAnalyTool.PdfWordConversionReport(arg.ConvertType, "Upload_to_Qiniu_Cloud", "本地文件不存在");
                    }
                    else if (!NetWorkHelp.IsConnectInternet())
                    {
                        LimitToast.BelviLixAnalyTool.PdfWordConversionReport(arg.ConvertType, "Upload_to_Qiniu_Cloud", "网络异常");
                    }
                    else
                    {
                        LimitToast.BelviLixAnalyTool.PdfWordConversionReport(arg.ConvertType, "Upload_to_Qiniu_Cloud", "异常" + e.Message);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        public static string UploadToTencentCloud(PDFConvertArg arg)
        {
            try
            {
                var manage = ViewModelLocator.Instance.Main.TencentBucket;
                // Initialize is called before every upload, and the string the task produces is
                // returned as it is.
                var initTask = manage.Initialize().UploadObject(arg.FileFullPath, arg.ConvertType);

                try
                {
                    initTask.Wait();
                }
                catch
                {
                }
                // A faulted task rethrows on Result; unlike the other upload, this path returns an
                // empty string rather than null.
                return initTask.Result;
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
        /// <summary>
        /// 判断是否是国际
        /// </summary>
        /// <returns></returns>
        public static bool IsInternation()
        {
            try
            {
                // Any region code other than "CN" counts as international; if the region cannot be
                // read, the result is false.
                string twoLetterISORegionName = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
                if (twoLetterISORegionName != "CN")
                {
                    //是国际站
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
