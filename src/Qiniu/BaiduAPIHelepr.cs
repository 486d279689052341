/*
 * Builds a GET URL by appending the given name/value pairs as a query string, sends it with a
 * fixed Host header and an AppCode signature header, and returns the response body as raw text.
 * The nested classes mirror JSON reply shapes, but nothing in this method deserializes into them.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace PDFConverter.Qiniu
{
    public class BaiduAPIHelepr
    {
        static string AccessKey = "YOUR_ACCESS_KEY";
        static string AppSecret = "YOUR_APP_SECRET";
        static string AppCode = "YOUR_APP_CODE";
        static string _Host = "pdfconvert.api.bdymkt.com";
        /// <summary>
        /// Static field initializers run in declaration order, so AppCode must stay above this
        /// line; otherwise the interpolation would see null and the signature would end in an empty
        /// code.
        /// </summary>
        static string Signature = $"AppCode/{AppCode}";

        public class PdfMsg
        {
            public string code { get; set; }
            public string msg { get; set; }
            public ResultModel result { get; set; }
        }
        public class ResultModel
        {
            public string token { get; set; }
            public float progress { get; set; }
            public int count { get; set; }
            public string pdfurl { get; set; }
            public string fileurl { get; set; }
            public string status { get; set; }
        }

        /// <summary>
        /// 七牛上传信息处理
        /// </summary>
        public class UploadMsgModel
        {
            public string hash { get; set; }
            public string key { get; set; }   
        }

        //发送给api的参数统一使用：NameValueCollection
        //get方式调用api请求
        public static string GetHttpResponse(string url,
           NameValueCollection param,int Timeout)
        {
            string result = "";
            //字符串拼接
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            //关于get传值的方式，传值都是在URl?后面进行传值  键值对的方式传值过去
            if (param.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (string str in param.Keys)
                {
                    // The separator goes before every pair except the first, so {a=1, b=2} gives
                    // url?a=1&b=2.
                    if (i > 0)
                    {
                        builder.Append("&");
                    }
                    builder.AppendFormat("{0}={1}", str, param[str]);
                    i++;
                }
            }
            //获取url创建请求对象
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(builder.ToString());
            httpRequest.Method = "GET";
            httpRequest.ContentType = "application/json; charset=utf-8";
            httpRequest.Timeout = Timeout;
            httpRequest.Host = _Host;
            httpRequest.Headers["X-Bce-Signature"] = Signature;

            // GetResponse throws a WebException on error statuses and timeouts, so those reach the
            // caller instead of returning an empty result.
            Stream stream = ((HttpWebResponse)httpRequest.GetResponse()).GetResponseStream();
            try
            {
                using (StreamReader tream = new StreamReader(stream))
                {
                    result = tream.ReadToEnd();
                }
            }
            finally
            {
                // Closing in finally releases the response stream even when reading fails.
                stream.Close();
            }

            return result;
        }

    }
}
