/*
 * Defines the response for the score query, whose generic base fixes its payload to the user
 * record below, with property names kept in lower camel case.
 */
using System.Collections.Generic;

namespace PDFConverter.Models.ApiModels
{
    /// <summary>
    /// 查看积分接口 
    /// </summary>
    public class SelectUserScoreResultModel : Torlavex.Server.Models.ApiCommonResultT<SelectUserScoreDataInfo>
    {
    }
    /// <summary>
    /// 查看积分数据模型
    /// </summary>
    public class SelectUserScoreDataInfo
    {
        public List<Dictionary<string, string>> functions { get; set; }
        public string mobile { get; set; }
        public string isR { get; set; }
        public string accessToken { get; set; }
        public string userId { get; set; }
        public string isSync { get; set; }
        public string isSubscribe { get; set; }
        public string timeExpire { get; set; }
        public int score { get; set; }
        public string timeStart { get; set; }

        public string overdue { get; set; }
        /// <summary>
        /// money and score are the only numeric fields in this record; every other value, including
        /// dates and flags, stays a string.
        /// </summary>
        public int money { get; set; }

        public string createDate { get; set; }
    }
}
