/*
 * Plain data shapes for JSON exchanged with the CAJ conversion service through Newtonsoft.Json: a
 * request with account and file fields, a reply with a code, token, temporary storage credentials
 * and a key, and the task record that carries status, page count and the PDF link.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;
using PDFConverter.Tool.Utils;

namespace PDFConverter.API
{
    public class CAJJsonModel
    {
        public string username { get; set; }

        public string password { get; set; }

        public string cajkey { get; set; }
        public string cajname { get; set; }
    }

    public class CAJResponseModel
    {
        public int code { get; set; }
        public string token { get; set; }

        public string accessKeyId { get; set; }
        public string secretAccessKey { get; set; }
        public string securityToken { get; set; }
        public string durationSeconds { get; set; }
        public string cajkey { get; set; }
        /// <summary>
        /// Nested task record; stays null when the reply JSON has no task object.
        /// </summary>
        public ResultTask task { get; set; }
    }

    public class ResultTask
    {
        public string taskTime { get; set; }
        public string taskStatus { get; set; }
        public string cajFileName { get; set; }
        /// <summary>
        /// 任务转换出来的PDF文件下载链接。有2小时的失效时间，过期后需要重新转换。
        /// </summary>
        public string pdfDownloadUrl { get; set; }
        public string cajKey { get; set; }
        public string pdfPagesNum { get; set; }
        public string pdfMenus { get; set; }
    }

}
