// Stand-in for the outside library BaiduBce (the object storage client), which no registry serves.
// The storage service can't be had: PutObject checks the file and then throws
// BceClientException without sending anything.
using System;
using System.IO;
using BaiduBce.Auth;

namespace BaiduBce
{
    public class BceClientConfiguration
    {
        public IBceCredentials Credentials { get; set; }

        public string Endpoint { get; set; }
    }

    /// <summary>
    /// The request could not be made or got no answer.
    /// </summary>
    public class BceClientException : Exception
    {
        public BceClientException(string message) : base(message)
        {
        }
    }
}

namespace BaiduBce.Auth
{
    public interface IBceCredentials
    {
        string AccessKeyId { get; }

        string SecretKey { get; }
    }

    /// <summary>
    /// A temporary key pair with its session token.
    /// </summary>
    public class DefaultBceSessionCredentials : IBceCredentials
    {
        public DefaultBceSessionCredentials(string accessKeyId, string secretKey, string sessionToken)
        {
            AccessKeyId = accessKeyId;
            SecretKey = secretKey;
            SessionToken = sessionToken;
        }

        public string AccessKeyId { get; }

        public string SecretKey { get; }

        public string SessionToken { get; }
    }
}

namespace BaiduBce.Services.Bos
{
    public class PutObjectResponse
    {
        public string ETAG { get; set; }
    }

    public class BosClient
    {
        private readonly BceClientConfiguration _config;

        public BosClient(BceClientConfiguration config)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public PutObjectResponse PutObject(string bucketName, string key, FileInfo file)
        {
            if (file == null || !file.Exists)
                throw new FileNotFoundException("The file to upload does not exist.", file?.FullName);
            throw new BceClientException($"{_config.Endpoint} cannot be reached from here; {key} was not uploaded to {bucketName}.");
        }
    }
}
