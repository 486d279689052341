/*
 * Talks to the vendor's pay server on behalf of the signed-in user: adding points, reading the
 * point balance and deducting uses of a paid feature. Each call first checks
 * AppManager.Current.Account.IsLogin and takes the user's token. It then builds a
 * LantanexJsonModel request through one of that model's factory methods and sends it with
 * ServerApiHelper.SendAsync to baseUrl plus a path constant.
 */
using Torlavex.AppBase;
using Torlavex.Server.Models;
using Torlavex.Server;
using PDFConverter.Models.ApiModels;
using System;
using System.Threading.Tasks;

namespace PDFConverter.Helper
{
    public class UserPointsHelper
    {
        const string baseUrl = "https://pay.appvendor.example";
        public const string SaveUserScoreURL = @"/appPay/api/user/score/saveUserScore";
        public const string SelectUserScoreURL = @"/appPay/api/user/score/selectScore";
        public const string ReduceUseNumberURL = @"/appPay/api/user/info/reduceUseNumber";

        /// <summary>
        /// 增加积分
        /// </summary>
        public static async Task<bool> SaveUserScore(int score)
        {
            // A signed-out user gets false without any request being sent.
            if (!AppManager.Current.Account.IsLogin)
                return false;

            var accessToken = AppManager.Current.Account.User.Token;
            var resultModel = await ServerApiHelper.SendAsync<LantanexJsonModel, SaveUserScoreResultModel>(baseUrl + SaveUserScoreURL, LantanexJsonModel.SaveUserScore(score, accessToken), Torlavex.AppBase.AppManager.Current.ServerAppConfig);
            // Both Success and IsOk must hold; an exception from SendAsync isn't caught here and
            // reaches the caller.
            if (resultModel.Success && resultModel.IsOk)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 查询积分
        /// </summary>
        public static async Task<int> QueryUserScore()
        {
            try
            {
                // Signed-out users, failed responses, missing Data and any exception all report 0,
                // so callers can't tell an empty balance from a failure.
                if (!AppManager.Current.Account.IsLogin)
                    return 0;

                var accessToken = AppManager.Current.Account.User.Token;
                // The response is read as SaveUserScoreResultModel, whose Data carries the score
                // field.
                var resultModel = await ServerApiHelper.SendAsync<LantanexJsonModel, SaveUserScoreResultModel>(baseUrl + SelectUserScoreURL, LantanexJsonModel.QueryUserScore(accessToken), Torlavex.AppBase.AppManager.Current.ServerAppConfig);
                if (resultModel.Success && resultModel.IsOk && resultModel.Data != null)
                {
                    return resultModel.Data.score;
                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 扣减用户功能使用次数
        /// </summary>
        /// <param name="functionId">功能Id</param>
        /// <param name="reduceNumber">扣减次数</param>
        public static async Task<bool> ReduceUseNumber(string functionId, int reduceNumber)
        {
            // Like SaveUserScore, returns false before any request when no user is signed in, and
            // doesn't catch request exceptions.
            if (!AppManager.Current.Account.IsLogin)
                return false;

            var accessToken = AppManager.Current.Account.User.Token;
            // functionId and reduceNumber go into the request as given; the factory marks the
            // purchase type as "times".
            var resultModel = await ServerApiHelper.SendAsync<LantanexJsonModel, ReduceUserNumberResultModel>(baseUrl + ReduceUseNumberURL, LantanexJsonModel.ReduceUserNumber(accessToken, functionId, reduceNumber), Torlavex.AppBase.AppManager.Current.ServerAppConfig);
            if (resultModel.Success && resultModel.IsOk && resultModel.Success)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 积分查询参数
    /// </summary>
    public class LantanexJsonModel : ApiCommonParams
    {
        /// <summary>
        /// 用户token
        /// </summary>
        [Newtonsoft.Json.JsonProperty("accessToken")]
        public string AccessToken { get; private set; }

        /// <summary>
        /// 积分
        /// </summary>
        [Newtonsoft.Json.JsonProperty("score")]
        public int Score { get; private set; }

        /// <summary>
        /// 功能Id
        /// </summary>
        [Newtonsoft.Json.JsonProperty("functionId")]
        public string FunctionId { get; private set; }

        /// <summary>
        /// 扣减次数
        /// </summary>
        [Newtonsoft.Json.JsonProperty("reduceCount")]
        public int ReduceNumber { get; private set; }

        /// <summary>
        /// 购买类型 times/date
        /// </summary>
        [Newtonsoft.Json.JsonProperty("purchasingType")]
        public string PurchasingType { get; private set; }

        /// <summary>
        /// 保存积分
        /// </summary>
        public static LantanexJsonModel SaveUserScore(int score,string accessToken)
        {
            // Setters are private, so requests are built only through these factory methods.
            // Fields a factory doesn't set keep their defaults: null for strings and 0 for
            // numbers.
            return new LantanexJsonModel { AccessToken = accessToken, Score = score };
        }

        /// <summary>
        /// 查询积分
        /// </summary>
        public static LantanexJsonModel QueryUserScore(string accessToken)
        {
            return new LantanexJsonModel { AccessToken = accessToken };
        }

        /// <summary>
        /// 扣减用户功能使用次数
        /// </summary>
        internal static LantanexJsonModel ReduceUserNumber(string accessToken, string functionId, int reduceNumber)
        {
            // Only this request sets purchasingType, always to "times", one of the two choices
            // named on the property.
            return new LantanexJsonModel { AccessToken = accessToken, FunctionId = functionId, ReduceNumber = reduceNumber, PurchasingType = "times" };
        }
    }
}
