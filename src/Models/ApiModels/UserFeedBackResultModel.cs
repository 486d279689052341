/*
 * Defines the feedback request and its result type. The request's constructor fills every field
 * itself: product name and version from application information, the device brand, the caller's
 * text, a local timestamp and an optional email. JsonProperty attributes map each property to a
 * snake_case key when the object is serialized by Newtonsoft.Json.
 */
using Torlavex.Analysis;
using Torlavex.Server.Models;
using Newtonsoft.Json;
using System;

namespace PDFConverter.Models.ApiModels
{
    /// <summary>
    /// Adds nothing to ApiCommonResult, so a feedback call yields only the common result fields.
    /// </summary>
    public class UserFeedBackResultModel : ApiCommonResult
    {

    }

    public class UserFeedBackModel : ApiCommonParams
    {
        public UserFeedBackModel(string contentStr,string mailStr)
        {
            ProductName = ApplicationInformation.PackageName;
            DeviceType = DeviceHelper.GetBrand();
            Comments = contentStr;
            // Local time, not UTC, formatted with a 24-hour clock, e.g. 3:05 pm becomes
            // "15:05:00".
            CommentsDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            ProductVersion = ApplicationInformation.AppVersion;
            // A null, empty or whitespace-only email such as "   " is stored as an empty string,
            // so the field is never null.
            FeedbackEmail = string.IsNullOrWhiteSpace(mailStr) ? string.Empty : mailStr;
            ProductType = "Windows";
        }
        /// <summary>
        /// 产品名称，格式不固定
        /// </summary>
        [JsonProperty("product_name")]
        public string ProductName { get; set; }
        /// <summary>
        /// 机型
        /// </summary>
        [JsonProperty("device_type")]
        public string DeviceType { get; set; }
        /// <summary>
        ///  反馈内容
        /// </summary>
        [JsonProperty("comments")]
        public string Comments { get; set; }
        /// <summary>
        /// （格式：yyyy-MM-dd HH:mm:ss）
        /// </summary>
        [JsonProperty("comments_date")]
        public string CommentsDate { get; set; }
        /// <summary>
        /// 产品版本
        /// </summary>
        [JsonProperty("product_version")]
        public string ProductVersion { get; set; }
        /// <summary>
        /// 联系邮箱，不必须）
        /// </summary>
        [JsonProperty("feedback_email")]
        public string FeedbackEmail { get; set; }
        /// <summary>
        /// 产品类型 非常重要（PC端的，按照如下字段）
        /// Android 
        /// IOS
        /// Windows
        /// WebSite
        /// </summary> 
        [JsonProperty("product_type")]
        public string ProductType { get; set; }
    }
}
