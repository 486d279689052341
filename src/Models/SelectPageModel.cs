using PDFConverter.Enums;
using System.Collections.Generic;

namespace PDFConverter.Models
{
    /// <summary>
    /// 页面选择: how the pages of a task are chosen or split.
    /// </summary>
    public class SelectPageModel
    {
        public PageSelectEnum PageSelect { get; set; }

        /// <summary>
        /// The range text: "1-5" or "2,4-6" for chosen pages, "3,7" for fixed-point split.
        /// </summary>
        public string SelectRange { get; set; }

        /// <summary>
        /// 所选页数
        /// </summary>
        public int NumberOfPages { get; set; }

        /// <summary>
        /// 所选页码, 1-based.
        /// </summary>
        public List<int> PdfPageSelectIndex { get; set; } = new List<int>();

        /// <summary>
        /// 每N页拆分的N
        /// </summary>
        public int SplitEveryNPages { get; set; }
    }
}
