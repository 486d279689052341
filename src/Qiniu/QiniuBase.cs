/*
 * Wraps the Qiniu cloud storage SDK for uploading files and building access links. The constructor
 * builds a QiniuConfigInfo from the key fields and from the region-dependent bucket and CDN
 * prefix, and the token methods sign upload policies from it using the subclass's
 * _DeleteAfterDays. Upload methods pick a storage zone, run a form or resumable upload, and either
 * return the result or report it through callbacks on a background thread. Subclasses implement
 * the two file-level AsyncUploadFile overloads on top of these helpers.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using Qiniu.Storage;
using Qiniu.Util;
using Qiniu.Http;
using System.Threading;
using Newtonsoft.Json;
using System.Threading.Tasks;
using PDFConverter.Enums;
using Torlavex.Models.UserAPI;
using PDFConverter.Utils;
using PDFConverter.LimitToast;
using CommonLibrary.CommonEntity.Application;

namespace PDFConverter.Qiniu
{
    public abstract class QiniuBase
    {
        /// <summary>
        /// Evaluated on every access, so _cdnurl and _Bucket follow the current region; the copies
        /// taken into QiniuConfig in the constructor do not change afterwards.
        /// </summary>
        public bool IsInternaltion => IsInternation();
        private string _cdnurl => IsInternaltion ? "http://cdn-intl.example/" : "http://cdn.example/";
        /// <summary>
        /// Bucket name chosen by region; the Bucket property below reads the value captured at
        /// construction instead.
        /// </summary>
        public string _Bucket => IsInternaltion ? "fy-windows" : "pdfconver";

        /// <summary>
        /// 亚太方案Bucket
        /// </summary>
        public string AsiaPacific => "pdfconver-asiaPacific/";

        /// <summary>
        /// 七牛配置
        /// </summary>
        public QiniuConfigInfo QiniuConfig { get; private set; }

        /// <summary>
        /// AccessKey, SecretKey and Bucket read from QiniuConfig, so they reflect the constructor's
        /// snapshot.
        /// </summary>
        public string AccessKey => QiniuConfig.app_key;

        public string SecretKey => QiniuConfig.secret_key;
        public string Bucket => QiniuConfig.bucket;

        /// <summary>
        /// Field initializers for the key fields run before this body, so their values are
        /// available here; an expire of 3600 gives upload tokens a one-hour lifetime.
        /// </summary>
        public QiniuBase()
        {
            QiniuConfig = new QiniuConfigInfo()
            {
                app_key = _Access_Key,
                secret_key = _Secret_Key,
                bucket = _Bucket,
                expire = 3600,
                cdnurl = _cdnurl
            };


        }
        #region 七牛账户配置
        private string _Access_Key = "YOUR_QINIU_ACCESS_KEY";
        private string _Secret_Key = "YOUR_QINIU_SECRET_KEY";
        #endregion

        /// <summary>
        /// 是否为国际版（非国内区域）
        /// </summary>
        public static bool IsInternation()
        {
            // The default publishing platform always counts as domestic, whatever the region; on
            // other platforms any region other than CN counts as international, and any exception,
            // e.g. while reading the region, falls back to domestic.
            try
            {
                if (Torlavex.AppBase.AppManager.Current.AppInfo.Platform == Torlavex.Models.App.PublishPlatform.Default)
                {
                    return false;
                }
                if (System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName != "CN")
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region 获取文件标识
        /// <summary>
        /// 获取文件标识
        /// 去除路径字符否则上传文件不被接受
        /// </summary>
        public string GetKey()
        {
            // A new GUID without hyphens: 32 hex characters, different on every call, so repeated
            // uploads of the same file get different keys.
            return Guid.NewGuid().ToString().Replace("-", "");
        }
        /// <summary>
        /// 获取文件标识(MD5加密，相同文件输出固定uuid)
        /// 去除路径字符否则上传文件不被接受
        /// </summary>
        public string GetFileUuid(string filePath)
        {
            // The 16-byte MD5 of the file content becomes a lowercase GUID string, so identical
            // content always maps to the same 36-character key; the Guid constructor reorders the
            // first eight bytes, so the text is not the plain hex of the hash.
            using (var md5 = MD5.Create())
            {
                using (var stream = System.IO.File.OpenRead(filePath))
                {
                    var hash = md5.ComputeHash(stream);
                    var uuid = new Guid(hash);
                    return uuid.ToString("D").ToLower();
                }
            }
        }
        /// <summary>
        /// 获取文件MD5标识
        /// 去除路径字符否则上传文件不被接受
        /// </summary>
        public string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // Returns the hash as 32 lowercase hex characters, one x2 pair per byte; any
                // failure, such as a missing or locked file, returns an empty string instead of
                // throwing.
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 获取文件标识
        /// 去除路径字符否则上传文件不被接受
        /// </summary>
        public string GetKey(string filePath)
        {
            // The key is the file name without extension, an underscore and a timestamp down to
            // ten-thousandths of a second, so report.pdf becomes report_ followed by the timestamp
            // digits.
            string KeyName = Path.GetFileNameWithoutExtension(filePath) + "_" + DateTime.Now.ToString("yyyyMMddhhmmssffff");
            return KeyName;
        }
        #endregion

        #region 获取七牛token

        /// <summary>
        /// 获取七牛token
        /// </summary>
        public string GetToken()
        {
            // The scope is the bucket alone, so the token is not tied to one key; expiry comes
            // from QiniuConfig.expire, and stored files are deleted after _DeleteAfterDays days.
            Mac mac = new Mac(AccessKey, SecretKey);
            PutPolicy putPolicy = new PutPolicy();
            putPolicy.Scope = Bucket;
            putPolicy.SetExpires(QiniuConfig.expire);
            putPolicy.DeleteAfterDays = _DeleteAfterDays;
            return global::Qiniu.Util.Auth.CreateUploadToken(mac, putPolicy.ToJsonString());
        }
        /// <summary>
        /// 获取七牛token
        /// </summary>
        public string GetToken(string key)
        {
            Mac mac = new Mac(AccessKey, SecretKey);
            PutPolicy putPolicy = new PutPolicy();
            // A bucket:key scope limits the token to that single key, so the upload must use
            // exactly the same key.
            putPolicy.Scope = Bucket + ":" + key;
            putPolicy.SetExpires(QiniuConfig.expire);
            putPolicy.DeleteAfterDays = _DeleteAfterDays;
            return global::Qiniu.Util.Auth.CreateUploadToken(mac, putPolicy.ToJsonString());
        }
        #endregion

        #region 上传表单

        /// <summary>
        /// 异步上传文件(推荐用于文件大小小于4M的文件)
        /// </summary>
        public async Task<string> AsyncUploadFile(string token, string key, string filePath, FileUploadProgressHandler uph = null, string upload = null)
        {
            Config config = new Config();
            // An upload marker containing as0 forces the Singapore zone. Otherwise the zone is CN
            // East, switched to Singapore for international users, whose key is also placed under
            // the AsiaPacific prefix; only this method adds that prefix.
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") >= 0)
            {
                config.Zone = Zone.ZONE_AS_Singapore;

            }
            else
            {
                config.Zone = Zone.ZONE_CN_East;
                if (IsInternation())
                {
                    config.Zone = Zone.ZONE_AS_Singapore;
                    key = AsiaPacific + key;
                }
            }
            // This helper turns HTTPS off, while the other configurations in this class turn it
            // on.
            config.UseHttps = false;
            config.UseCdnDomains = true;
            config.ChunkSize = ChunkUnit.U512K;
            FormUploader target = new FormUploader(config);
            PutExtra extra = new PutExtra();
            extra.ProgressHandler += (long uploadedBytes, long totalBytes) =>
            {
                uph?.Invoke(uploadedBytes, totalBytes);
            };
            var ret = target.UploadFile(filePath, key, token, null);

            // A non-200 status is thrown as an Exception carrying the response text; on success
            // the raw response text is returned.
            if (ret.Code != 200)
            {
                throw new Exception(ret.Text);
            }
            return ret.Text;
        }

        #region 同步上传文件

        /// <summary>
        /// 同步上传文件
        /// </summary>
        public void UploadFile(string FileName, ResultEnevtHandler result = null)
        {
            // Random key plus a bucket-wide token; the static overload starts the upload on a
            // background thread, and this method returns at once.
            string Key = GetKey();
            string token = GetToken();
            UploadFile(token, Key, FileName, result);
        }
        /// <summary>
        /// 同步上传文件
        /// </summary>
        public static void UploadFile(string token, string key, string filePath, ResultEnevtHandler reh = null, string upload = null)
        {

            // Fire-and-forget: the zone comes only from the upload marker, the upload runs on a
            // background thread, and reh receives the code, response text and path on that thread,
            // so UI handlers must marshal back to the dispatcher. A background thread does not
            // keep the process alive, so an upload still running at exit is dropped.
            Config config = new Config();
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") >= 0)
            {
                config.Zone = Zone.ZONE_AS_Singapore;
            }
            else
            {
                config.Zone = Zone.ZONE_CN_East;
            }
            config.UseHttps = true;
            config.UseCdnDomains = true;
            config.ChunkSize = ChunkUnit.U512K;
            FormUploader target = new FormUploader(config);
            Thread th = new Thread(new ThreadStart(delegate
            {

                var ret = target.UploadFile(filePath, key, token, null);
                reh?.Invoke(ret.Code, ret.Text, filePath);

            }));
            th.IsBackground = true;
            th.Start();
        }

        #endregion
        #endregion

        #region 上传断点续传
        /// <summary>
        /// 异步断点续传（断点续传最好使用的形式）
        /// 断点续传分为两种i块续传：
        /// 1.块的大小为4M，用NotifyFinished来监听分块上传的完成情况，每上传4M，对文件用put()方法上传一次，就可以判断该块是否上传成功。
        /// <para>http://dn-qndemo.qbox.me/jssdk/anqiaK959gm5f9Faz6zG3Z2Xl_Q=/FoYPwbZxR80z7oVl9dMtdzpMOZcQ</para>
        /// 2.块的大小小于4M，用NotifyChunk来监听分块上传每个块的情况（每个块传完，就可以判断该块是否上传成功）。
        /// </summary>
        public async Task<string> AsyncResumableUploadFile(string filePath, FileUploadProgressHandler progress = null)
        {
            string Key = GetKey();
            // Uses a key-scoped token that matches the key generated just above.
            string token = GetToken(Key);
            var result = await AsyncResumableUploadFile(token, Key, filePath, progress);
            return result;
        }
        public static async Task<string> AsyncResumableUploadFile(string token, string key, string filePath, FileUploadProgressHandler uph = null, string upload = null)
        {
            try
            {
                Config config = new Config();
                if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") >= 0)
                {
                    config.Zone = Zone.ZONE_AS_Singapore;
                }
                else
                {
                    config.Zone = Zone.ZONE_CN_East;
                }
                config.UseHttps = true;
                config.UseCdnDomains = true;
                config.ChunkSize = ChunkUnit.U512K;
                global::Qiniu.Storage.ResumableUploader target = new global::Qiniu.Storage.ResumableUploader(config);
                PutExtra extra = new PutExtra();
                // Allows up to five retries, and the resume record file derived from path and key
                // is where the SDK keeps upload progress for that pair.
                extra.MaxRetryTimes = 5;
                extra.ResumeRecordFile = ResumeHelper.GetDefaultRecordKey(filePath, key);
                extra.ProgressHandler += (long uploadedBytes, long totalBytes) =>
                {
                    uph?.Invoke(uploadedBytes, totalBytes);
                };
                var ret = target.UploadFile(filePath, key, token, extra);
                // Non-200 results become an Exception with the response text, which the catch
                // rethrows unchanged.
                if (ret.Code != 200)
                {
                    throw new Exception(ret.Text);
                }
                return ret.Text;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 断点续传文件
        /// 断点续传分为两种i块续传：
        /// 1.块的大小为4M，用NotifyFinished来监听分块上传的完成情况，每上传4M，对文件用put()方法上传一次，就可以判断该块是否上传成功。
        /// <para>http://dn-qndemo.qbox.me/jssdk/anqiaK959gm5f9Faz6zG3Z2Xl_Q=/FoYPwbZxR80z7oVl9dMtdzpMOZcQ</para>
        /// 2.块的大小小于4M，用NotifyChunk来监听分块上传每个块的情况（每个块传完，就可以判断该块是否上传成功）。
        /// </summary>
        public void ResumableUploadFile(
           string filePath, ResultEnevtHandler result = null, FileUploadProgressHandler progress = null)
        {
            string Key = GetKey();
            // Key-scoped token as in the awaited version; the result arrives through the callback
            // instead of a return value.
            string token = GetToken(Key);
            ResumableUploadFile(token, Key, filePath, result, progress);
        }
        /// <summary>
        /// 断点续传文件
        /// 断点续传分为两种i块续传：
        /// 1.块的大小为4M，用NotifyFinished来监听分块上传的完成情况，每上传4M，对文件用put()方法上传一次，就可以判断该块是否上传成功。
        /// <para>http://dn-qndemo.qbox.me/jssdk/anqiaK959gm5f9Faz6zG3Z2Xl_Q=/FoYPwbZxR80z7oVl9dMtdzpMOZcQ</para>
        /// 2.块的大小小于4M，用NotifyChunk来监听分块上传每个块的情况（每个块传完，就可以判断该块是否上传成功）。
        /// </summary>
        public static void ResumableUploadFile(
            string token, string key, string filePath, ResultEnevtHandler reh = null, FileUploadProgressHandler uph = null, string upload = null)
        {
            // Same as the awaited resumable upload, but it runs on a background thread, reports
            // through reh and sets no retry count.
            Config config = new Config();
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") >= 0)
            {
                config.Zone = Zone.ZONE_AS_Singapore;
            }
            else
            {
                config.Zone = Zone.ZONE_CN_East;
            }
            config.UseHttps = true;
            config.UseCdnDomains = true;
            config.ChunkSize = ChunkUnit.U512K;
            ResumableUploader target = new ResumableUploader(config);
            PutExtra extra = new PutExtra();
            extra.ResumeRecordFile = ResumeHelper.GetDefaultRecordKey(filePath, key);
            extra.ProgressHandler += (long uploadedBytes, long totalBytes) =>
            {
                uph?.Invoke(uploadedBytes, totalBytes);
            };
            Thread th = new Thread(new ThreadStart(delegate
            {

                var ret = target.UploadFile(filePath, key, token, extra);
                reh?.Invoke(ret.Code, ret.Text, filePath);

            }));
            th.IsBackground = true;
            th.Start();
        }
        #endregion
        /// <summary>
        /// 获取上传配置
        /// </summary>
        /// <param name="upload">上传区域标识</param>
        public Config GetConfig(string upload = null)
        {
            // Builds the zone, HTTPS and chunk-size settings used by the static helpers, for
            // passing into the UploadStream overloads, which take a Config.
            Config config = new Config();
            if (!string.IsNullOrEmpty(upload) && upload.IndexOf("as0") >= 0)
            {
                config.Zone = Zone.ZONE_AS_Singapore;
            }
            else
            {
                config.Zone = Zone.ZONE_CN_East;
            }
            config.UseHttps = true;
            config.UseCdnDomains = true;
            config.ChunkSize = ChunkUnit.U512K;
            return config;
        }
        public void UploadStream(string token, string key, long flag, Stream fileStream, Config config, FlagResultEnevtHandler reh, FileUploadProgressHandler progress)
        {
            // Runs on a background thread and closes fileStream when the upload ends, so the
            // caller hands over the stream and must not reuse it; flag is passed back unchanged so
            // one handler can tell concurrent uploads apart.
            ResumableUploader target = new ResumableUploader(config);

            PutExtra extra = new PutExtra();
            extra.ProgressHandler += (long uploadedBytes, long totalBytes) =>
            {
                progress?.Invoke(uploadedBytes, totalBytes);
            };
            Thread th = new Thread(new ThreadStart(delegate
            {
                var ret = target.UploadStream(fileStream, key, token, extra);
                fileStream.Close();
                reh?.Invoke(ret.Code, ret.Text, flag);

            }));
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>
        /// 上传文件流
        /// </summary>
        public async Task<HttpResult> UploadStream(string token, string key, Stream fileStream, Config config, FileUploadProgressHandler progress)
        {
            // Unlike the flag overload, this one leaves fileStream open for the caller to close
            // and returns the SDK's HttpResult, so the caller checks the code.
            ResumableUploader target = new ResumableUploader(config);

            PutExtra extra = new PutExtra();
            extra.ProgressHandler += (long uploadedBytes, long totalBytes) =>
            {
                progress?.Invoke(uploadedBytes, totalBytes);
            };
            return target.UploadStream(fileStream, key, token, extra);

        }


        /// <summary>
        /// 下载七牛公开空间的图片或文件
        /// </summary>
        public string DownPublicFile(string key)
        {
            // Only builds a public URL from a fixed domain and the key; nothing is downloaded.
            string url = DownloadManager.CreatePublishUrl("http://if-pbl.qiniudn.com", key);
            return url;
        }
        /// <summary>
        /// 下载七牛私有空间的图片或文件
        /// </summary>
        public string DownPrivateFile(string key)
        {
            // Builds a signed private link valid for 3600 seconds; no download takes place.
            Mac mac = new Mac(AccessKey, SecretKey);
            string domainOfBucket = "http://if-pri.qiniudn.com";
            string url = DownloadManager.CreatePrivateUrl(mac, domainOfBucket, key, 3600);
            return url;

        }
        /// <summary>
        /// 获取七牛https地址
        /// </summary>
        public string GetAecsssUrl(string key)
        {
            // Plain concatenation of the CDN prefix captured at construction and the key.
            return $"{QiniuConfig.cdnurl}{key}";
        }

        /// <summary>
        /// 七牛信息
        /// </summary>
        public class QiniuConfigInfo
        {
            /// <summary>
            /// 应用ID
            /// </summary>
            public string app_key { get; set; }
            /// <summary>
            /// 密钥
            /// </summary>
            public string secret_key { get; set; }
            /// <summary>
            /// 空间名
            /// </summary>
            public string bucket { get; set; }
            /// <summary>
            /// 域名
            /// </summary>
            /// <example>http://up-z1.qiniu.com</example>
            public string uploadurl { get; set; }
            /// <summary>
            /// 外链域名
            /// </summary>
            public string cdnurl { get; set; }
            /// <summary>
            /// 执行回调
            /// </summary>
            public string notifyenabled { get; set; }
            /// <summary>
            /// 回调地址
            /// </summary>
            public string notifyurl { get; set; }
            /// <summary>
            /// 指定上传资源名称
            /// </summary>
            public string savekey { get; set; }
            /// <summary>
            /// 授权有效期（单位：秒）
            /// </summary>
            public int expire { get; set; }
            /// <summary>
            /// 限制上传文件大小（单位：字节）
            /// </summary>
            public string maxsize { get; set; }
            /// <summary>
            /// 指定允许上传的文件类型
            /// </summary>
            public string mimetype { get; set; }
            /// <summary>
            /// 限制批量创建
            /// </summary>
            public string multiple { get; set; }
            /// <summary>
            /// 文件令牌
            /// </summary>
            /// <example>客户端传token</example>
            public string token { get; set; }
        }

        /// <summary>
        /// 回调定义
        /// </summary>
        /// <param name="code">200为成功</param>
        /// <param name="result">返回urlpath</param>
        public delegate void ResultEnevtHandler(int code, string result, string path);
        /// <summary>
        /// 回调定义
        /// </summary>
        /// <param name="code">200为成功</param>
        /// <param name="result">返回urlpath</param>
        /// <param name="flag">回调标志</param>
        public delegate void FlagResultEnevtHandler(int code, string result, long flag);
        /// <summary>
        /// 进度发送
        /// </summary>
        /// <param name="uploadedBytes">已上传的字节数</param>
        /// <param name="totalBytes">字节总数</param>
        public delegate void FileUploadProgressHandler(long uploadedBytes, long totalBytes);
        /// <summary>
        /// 回调参数
        /// </summary>
        public class CallInfo
        {
            /// <summary>
            /// Holds only the key field of an upload response.
            /// </summary>
            public string key { get; set; }
        }

        /// <summary>
        /// Supplied by each subclass and written into every upload token as DeleteAfterDays, so it
        /// decides how many days uploaded files are kept.
        /// </summary>
        public abstract int _DeleteAfterDays { get; }

        /// <summary>
        /// File-level upload for normal conversions; QiniuManage implements it and Qiniu_ErrorFile
        /// throws NotSupportedException.
        /// </summary>
        public abstract System.Threading.Tasks.Task<string> AsyncUploadFile(string FileName, ConvertType convertType, FileUploadProgressHandler progress = null);

        /// <summary>
        /// Variant that also carries a failure reason; QiniuManage throws for it and
        /// Qiniu_ErrorFile implements it.
        /// </summary>
        public abstract System.Threading.Tasks.Task<string> AsyncUploadFile(string FileName, ConvertType convertType, string failedReason, FileUploadProgressHandler progress = null);
    }
}
