/*
 * Uploads one local file to a fixed bucket in Baidu object storage, using temporary session
 * credentials read from CAJConvertMacros, so those static values must be filled in before the
 * call. The stored key is the given file name, and the returned ETag is written to the console.
 */
using System;
using System.IO;
using BaiduBce;
using BaiduBce.Auth;
using BaiduBce.Services.Bos;
using PDFConverter.API;

namespace PDFConverter.BDOSS
{
    class PutObjectSample
    {
        public static void PutFileToBDOSS(string filePath, string fileName)
        {
            FileInfo fi = new FileInfo(filePath);

            // 初始化一个BosClient
            BceClientConfiguration config = new BceClientConfiguration();
            DefaultBceSessionCredentials cre = new DefaultBceSessionCredentials(CAJConvertMacros.accessKeyId,
                  CAJConvertMacros.secretAccessKey, CAJConvertMacros.securityToken);
            config.Credentials = cre;
            config.Endpoint = @"https://gz.bcebos.com";
            BosClient client = new BosClient(config);

            // 把文件上传到Bucket中
            var rapResult = client.PutObject("caj2pdf-api", fileName, fi);

            // 输出返回的ETAG
            Console.WriteLine(rapResult.ETAG);
        }
    }
}
