// Stand-in for the outside library Qiniu (see Util.cs): upload settings, put policy, uploaders and
// download links. Every upload checks what it can here (file, token), then sends the file as a
// form (token, key, file) to the zone's upload host, http(s)://up-<zone>.qiniu.com, through the
// HTTP proxy setting. The storage service can't be had: with no proxy nothing is sent, and without
// a proxy that serves that host (stubs/ConversionService) the upload fails (Code -1). The links and
// the resume record's name are built for real.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Qiniu.Http;
using Qiniu.Util;

namespace Qiniu.Storage
{
    /// <summary>
    /// The service's region, named by its id.
    /// </summary>
    public class Zone
    {
        private Zone(string regionId)
        {
            RegionId = regionId;
        }

        public static Zone ZONE_CN_East { get; } = new Zone("z0");

        public static Zone ZONE_AS_Singapore { get; } = new Zone("as0");

        public string RegionId { get; }
    }

    /// <summary>
    /// Size of one piece of a resumable upload, in bytes.
    /// </summary>
    public enum ChunkUnit
    {
        U512K = 512 * 1024,
    }

    public class Config
    {
        public Zone Zone { get; set; } = Zone.ZONE_CN_East;

        public bool UseHttps { get; set; }

        public bool UseCdnDomains { get; set; }

        public ChunkUnit ChunkSize { get; set; } = ChunkUnit.U512K;
    }

    public delegate void UploadProgressHandler(long uploadedBytes, long totalBytes);

    public class PutExtra
    {
        public UploadProgressHandler ProgressHandler { get; set; }

        public int MaxRetryTimes { get; set; } = 3;

        /// <summary>
        /// The file that keeps how far a resumable upload came.
        /// </summary>
        public string ResumeRecordFile { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class PutPolicy
    {
        /// <summary>
        /// "bucket" or "bucket:key".
        /// </summary>
        [JsonProperty("scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Unix time in seconds after which the token is refused.
        /// </summary>
        [JsonProperty("deadline")]
        public long Deadline { get; set; }

        [JsonProperty("deleteAfterDays", NullValueHandling = NullValueHandling.Ignore)]
        public int? DeleteAfterDays { get; set; }

        /// <summary>
        /// The token stays good for expireInSeconds from now.
        /// </summary>
        public void SetExpires(int expireInSeconds)
        {
            Deadline = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + expireInSeconds;
        }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    internal static class Upload
    {
        internal const string Unreachable = "The storage service cannot be reached from here; nothing was uploaded.";

        internal static HttpResult Check(string filePath, string token)
        {
            if (filePath != null && !System.IO.File.Exists(filePath))
                return HttpResult.NoAnswer("File not found: " + filePath);
            return Check(token);
        }

        internal static HttpResult Check(string token)
        {
            // An upload token is "accessKey:signature:policy".
            if (string.IsNullOrEmpty(token) || token.Split(':').Length != 3)
                return HttpResult.NoAnswer("Invalid upload token.");
            return null;
        }

        /// <summary>
        /// Posts the form and returns the service's answer.
        /// </summary>
        internal static HttpResult Send(Config config, Stream data, string key, string token, PutExtra extra)
        {
            string boundary = "----" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            void Text(string s)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(s);
                body.Write(bytes, 0, bytes.Length);
            }
            Text($"--{boundary}\r\nContent-Disposition: form-data; name=\"token\"\r\n\r\n{token}\r\n");
            if (key != null)
                Text($"--{boundary}\r\nContent-Disposition: form-data; name=\"key\"\r\n\r\n{key}\r\n");
            Text($"--{boundary}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{key}\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            data.CopyTo(body);
            Text($"\r\n--{boundary}--\r\n");
            var uploadUri = new Uri($"{(config.UseHttps ? "https" : "http")}://up-{config.Zone.RegionId}.qiniu.com/");
            // The service itself can't be had: only a proxy (the conversion service stand-in) may answer.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            if (proxy == null || proxy.IsBypassed(uploadUri))
                return HttpResult.NoAnswer(Unreachable);
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uploadUri);
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                    body.WriteTo(stream);
                extra?.ProgressHandler?.Invoke(body.Length, body.Length);
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return new HttpResult { Code = (int)response.StatusCode, Text = reader.ReadToEnd() };
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return new HttpResult { Code = (int)response.StatusCode, Text = reader.ReadToEnd() };
            }
            catch (WebException ex)
            {
                return HttpResult.NoAnswer(ex.Message);
            }
        }

        internal static HttpResult File(Config config, string localFile, string key, string token, PutExtra extra)
        {
            HttpResult refused = Check(localFile, token);
            if (refused != null)
                return refused;
            using (FileStream stream = System.IO.File.OpenRead(localFile))
                return Send(config, stream, key, token, extra);
        }
    }

    public class FormUploader
    {
        private readonly Config _config;

        public FormUploader(Config config)
        {
            _config = config;
        }

        public HttpResult UploadFile(string localFile, string key, string token, PutExtra extra)
        {
            return Upload.File(_config, localFile, key, token, extra);
        }
    }

    public class ResumableUploader
    {
        private readonly Config _config;

        public ResumableUploader(Config config)
        {
            _config = config;
        }

        public HttpResult UploadFile(string localFile, string key, string token, PutExtra extra)
        {
            return Upload.File(_config, localFile, key, token, extra);
        }

        public HttpResult UploadStream(Stream stream, string key, string token, PutExtra extra)
        {
            if (stream == null || !stream.CanRead)
                return HttpResult.NoAnswer("The stream cannot be read.");
            return Upload.Check(token) ?? Upload.Send(_config, stream, key, token, extra);
        }
    }

    public static class ResumeHelper
    {
        /// <summary>
        /// The resume record for uploading filePath under key: a file in the temp folder named
        /// from both, so the same upload finds the same record.
        /// </summary>
        public static string GetDefaultRecordKey(string filePath, string key)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(filePath + ":" + key));
                return Path.Combine(Path.GetTempPath(), "qiniu_" + BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant());
            }
        }
    }

    public static class DownloadManager
    {
        /// <summary>
        /// The link to key in a public bucket served at domain.
        /// </summary>
        public static string CreatePublishUrl(string domain, string key)
        {
            return domain.TrimEnd('/') + "/" + Uri.EscapeDataString(key).Replace("%2F", "/");
        }

        /// <summary>
        /// The signed link to key in a private bucket, good for expireInSeconds from now.
        /// </summary>
        public static string CreatePrivateUrl(Mac mac, string domain, string key, int expireInSeconds)
        {
            string url = CreatePublishUrl(domain, key);
            long deadline = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + expireInSeconds;
            url += (url.Contains("?") ? "&e=" : "?e=") + deadline;
            return url + "&token=" + mac.Sign(Encoding.UTF8.GetBytes(url));
        }
    }
}
