namespace PDFConverter.ViewModels.PDFDoc
{
    /// <summary>
    /// Holds one file path paired with the background value chosen for it.
    /// </summary>
    public class SaveBackgroundConfig
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// 背景
        /// </summary>
        public string Background { get; set; }
    }
}
