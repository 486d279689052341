// Stand-in for the outside library Qiniu (see Util.cs): the answer to a request.
namespace Qiniu.Http
{
    public class HttpResult
    {
        /// <summary>
        /// The code the service answers with, 200 on success; -1 when no answer came.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// The body of the answer, or why there is none.
        /// </summary>
        public string Text { get; set; }

        internal static HttpResult NoAnswer(string reason)
        {
            return new HttpResult { Code = -1, Text = reason };
        }
    }
}
