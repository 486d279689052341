// Stand-in for the outside library Qiniu (the storage service's client), which no registry serves:
// signing with the account's key pair. Signing is local work and done for real (HMAC-SHA1,
// URL-safe Base64).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Qiniu.Util
{
    public class Mac
    {
        public Mac(string accessKey, string secretKey)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
        }

        public string AccessKey { get; }

        public string SecretKey { get; }

        /// <summary>
        /// "accessKey:signature" for data.
        /// </summary>
        public string Sign(byte[] data)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(SecretKey ?? string.Empty)))
                return AccessKey + ":" + Base64.UrlSafeEncode(hmac.ComputeHash(data));
        }

        /// <summary>
        /// "accessKey:signature:data" with data URL-safe Base64 encoded and signed in that form.
        /// </summary>
        public string SignWithData(byte[] data)
        {
            string encoded = Base64.UrlSafeEncode(data);
            return Sign(Encoding.UTF8.GetBytes(encoded)) + ":" + encoded;
        }
    }

    public static class Auth
    {
        /// <summary>
        /// The upload token for a put policy given as JSON.
        /// </summary>
        public static string CreateUploadToken(Mac mac, string putPolicyJson)
        {
            return mac.SignWithData(Encoding.UTF8.GetBytes(putPolicyJson));
        }
    }

    public static class Base64
    {
        public static string UrlSafeEncode(byte[] data)
        {
            return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
        }
    }
}
