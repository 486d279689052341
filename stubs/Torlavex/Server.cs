// Stands in for the maker's framework (Torlavex): its server API. The maker's servers can't be had,
// so every call goes nowhere and answers with a failed result that the callers already handle.
using System;
using System.Threading.Tasks;
using Torlavex.Server.Models;

namespace Torlavex.Server.Models
{
    /// <summary>Base of the parameters sent to the maker's API.</summary>
    public class ApiCommonParams
    {
    }

    /// <summary>Base of the API answers: IsOk tells whether the call succeeded.</summary>
    public class ApiCommonResult
    {
        /// <summary>The call went through.</summary>
        public bool IsOk { get; set; }
        /// <summary>The service accepted the request.</summary>
        public bool Success { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
    }

    public class ApiCommonResultT<T> : ApiCommonResult
    {
        public T Data { get; set; }
    }

    public class LoginByIdParams : ApiCommonParams
    {
        public string OpenId { get; set; }
    }

    public class LoginByIdResult
    {
        public bool IsVip { get; set; }
    }

    /// <summary>Where the server calls would go; AppManager keeps one.</summary>
    public class ServerAppConfig
    {
        public string BaseUrl { get; set; }
    }
}

namespace Torlavex.Server
{
    public static class ServerApiHelper
    {
        const string Unreachable = "The maker's server is not available.";

        /// <summary>Answers not-VIP: no server confirms a device as VIP.</summary>
        public static Task<ApiCommonResultT<LoginByIdResult>> LoginByIdAsync(LoginByIdParams param, ServerAppConfig config)
        {
            return Task.FromResult(new ApiCommonResultT<LoginByIdResult> { IsOk = false, Message = Unreachable });
        }

        /// <summary>Sends nothing and returns a failed TResult.</summary>
        public static Task<TResult> SendAsync<TParams, TResult>(string url, TParams param, ServerAppConfig config)
            where TResult : ApiCommonResult, new()
        {
            return Task.FromResult(new TResult { IsOk = false, Message = Unreachable });
        }
    }
}
