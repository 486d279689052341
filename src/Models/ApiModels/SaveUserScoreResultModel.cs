/*
 * Response model whose payload type is fixed through the generic base as a user data record;
 * property names stay exactly as written, in lower camel case.
 */
using System.Collections.Generic;

namespace PDFConverter.Models.ApiModels
{
    public class SaveUserScoreResultModel : Torlavex.Server.Models.ApiCommonResultT<SaveUserScoreResultData>
    {
    }
    public class SaveUserScoreResultData
    {
        public List<Dictionary<string, string>> functions { get; set; }
        public string mobile { get; set; }
        public string isR { get; set; }
        public string accessToken { get; set; }
        public string userId { get; set; }
        public string isSync { get; set; }
        public string isSubscribe { get; set; }
        public string timeExpire { get; set; }
        /// <summary>
        /// score is the only numeric field here; dates, flags and identifiers are all held as
        /// strings and are left unparsed.
        /// </summary>
        public int score { get; set; }
        public string timeStart { get; set; }

        public string overdue { get; set; }

        public string createDate { get; set; }
    }
}
