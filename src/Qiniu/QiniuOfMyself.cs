/*
 * Two concrete uploaders built on QiniuBase. QiniuManage uploads files for conversion and keeps
 * them one day; Qiniu_ErrorFile uploads files whose conversion failed, keeps them seven days and
 * reports them with a CDN link. Each implements only one of the two abstract AsyncUploadFile
 * overloads and throws NotSupportedException from the other.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Qiniu.Storage;
using Qiniu.Util;
using Newtonsoft.Json;
using System.Threading.Tasks;
using PDFConverter.Enums;
using Torlavex.Models.UserAPI;
using PDFConverter.Utils;
using PDFConverter.LimitToast;
using CommonLibrary.CommonEntity.Application;

namespace PDFConverter.Qiniu
{
    /// <summary>
    /// 七牛
    /// </summary>
    public class QiniuManage : QiniuBase
    {
        public override int _DeleteAfterDays => 1;
        #region 构造函数
        public QiniuManage()
        {

        }

        #endregion

        #region https传输


        /// <summary>
        /// 上传文件
        /// </summary>
        public override async Task<string> AsyncUploadFile(string FileName, ConvertType convertType, FileUploadProgressHandler progress = null)
        {
            // The key is a fresh random GUID plus the file's extension, e.g. 32 hex characters
            // followed by .pdf, and the upload is reported before it starts. Files under
            // 100,000,000 bytes use the form upload; larger ones use the resumable uploader with
            // retries.
            FileInfo fileInfo = new FileInfo(FileName);
            string Key = GetKey() + fileInfo.Extension;
            string token = GetToken();
            BelviLixAnalyTool.ConvertFileReport(Key, Path.GetFileName(FileName), convertType);

            if (fileInfo.Length < 100000000L)
            {
                // The form path may add the AsiaPacific prefix for international users, while the
                // resumable path never does.
                return await AsyncUploadFile(token, Key, FileName, progress);

            }
            else
            {
                return await AsyncResumableUploadFile(token, Key, FileName, progress);
            }
        }
        /// <summary>
        /// Same flow, but the key comes from the content hash, so uploading the same file twice
        /// produces the same key; the token is scoped to the bucket only.
        /// </summary>
        public async Task<string> AsyncUploadFileByUUID(string FileName, ConvertType convertType, FileUploadProgressHandler progress = null)
        {
            FileInfo fileInfo = new FileInfo(FileName);
            string Key = GetFileUuid(FileName) + fileInfo.Extension;
            string token = GetToken();
            BelviLixAnalyTool.ConvertFileReport(Key, Path.GetFileName(FileName), convertType);

            if (fileInfo.Length < 100000000L)
            {
                return await AsyncUploadFile(token, Key, FileName, progress);

            }
            else
            {
                return await AsyncResumableUploadFile(token, Key, FileName, progress);
            }
        }

        public override Task<string> AsyncUploadFile(string FileName, ConvertType convertType, string failedReason, FileUploadProgressHandler progress = null)
        {
            throw new NotSupportedException();
        }


        #endregion



    }

    /// <summary>
    /// 七牛错误文件专用
    /// </summary>
    public class Qiniu_ErrorFile : QiniuBase
    {
        public override int _DeleteAfterDays => 7;
        #region 构造函数
        public Qiniu_ErrorFile()
        {

        }

        #endregion

        #region https传输


        /// <summary>
        /// 上传文件
        /// </summary>
        public override async Task<string> AsyncUploadFile(string FileName, ConvertType convertType, FileUploadProgressHandler progress = null)
        {
            throw new NotSupportedException();
        }

        public override async Task<string> AsyncUploadFile(string FileName, ConvertType convertType, string failedReason, FileUploadProgressHandler progress = null)
        {
            // The key is error_, then the name-and-timestamp key, the conversion type and the full
            // file name, so a.pdf gives error_a_, the timestamp, an underscore, the type name and
            // _a.pdf. This class always uses the form upload, whatever the file size.
            FileInfo fileInfo = new FileInfo(FileName);
            string Key = $"error_{GetKey(FileName)}_{convertType}_{fileInfo.Name}";
            string token = GetToken();
            string UploadResult = await AsyncUploadFile(token, Key, FileName, progress);

            // 上传日志到后台
            string qiniuKey = JsonConvert.DeserializeObject<BaiduAPIHelepr.UploadMsgModel>(UploadResult).key;
            string Error_File_Path = GetAecsssUrl(qiniuKey);
            BelviLixAnalyTool.ConvertErrorFileUploadRepor(convertType, Key, Error_File_Path, failedReason);

            return UploadResult;
        }

        #endregion



    }

}
