namespace PDFConverter.Enums
{
    /// <summary>
    /// 页面选择/拆分方式
    /// </summary>
    public enum PageSelectEnum
    {
        /// <summary>按所选页面 (entries such as "3" or "2-5")</summary>
        SelectByPage,
        /// <summary>定点拆分 (cut after the listed pages, such as "3,7")</summary>
        FixedPointSplit,
        /// <summary>每页一个文件</summary>
        OnePerPage,
        /// <summary>每N页一个文件</summary>
        SplitEveryNPages,
    }
}
