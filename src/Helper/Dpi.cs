namespace PDFConverter.Helper
{
    /// <summary>
    /// DPI
    /// </summary>
    public class Dpi
    {
        /// <summary>
        /// 水平DPI
        /// </summary>
        public float HorizontalDpi { get; set; }

        /// <summary>
        /// 垂直DPI
        /// </summary>
        public float VerticalDpi { get; set; }
    }
}
