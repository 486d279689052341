using PDFConverter.Models.ApiModels;
using System;
using System.Threading.Tasks;
using Torlavex.Common.TorlavexDev;
using Torlavex.Server;

namespace PDFConverter.Services
{
    /// <summary>Posts the feedback dialog's report to the maker's feedback service.</summary>
    public static class HttpCline
    {
        const string baseUrl = "https://pay.appvendor.example";
        public const string UserFeedBackURL = @"/appPay/api/feedback/save";

        /// <summary>True only when the report went through and the service accepted it.</summary>
        public static async Task<bool> UserFeedBackPostMsg(string contents, string mail)
        {
            try
            {
                var result = await ServerApiHelper.SendAsync<UserFeedBackModel, UserFeedBackResultModel>(baseUrl + UserFeedBackURL, new UserFeedBackModel(contents, mail), Torlavex.AppBase.AppManager.Current.ServerAppConfig);
                return result.IsOk && result.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "UserFeedBackPostMsg");
                return false;
            }
        }
    }
}
