namespace PDFConverter.Helper
{
    /// <summary>
    /// 通用帮助
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// A byte count as text with two decimals in 1024-based units, like FileSize2StringConverter:
        /// 1536 gives "1.50 KB"; negative sizes give "0.00 bytes".
        /// </summary>
        public static string FileSize2String(long fileSize)
        {
            if (fileSize < 0)
            {
                return string.Format("{0:0.00} bytes", 0);
            }
            if (fileSize >= 1024 * 1024 * 1024)
            {
                return string.Format("{0:0.00} GB", (double)fileSize / (1024 * 1024 * 1024));
            }
            if (fileSize >= 1024 * 1024)
            {
                return string.Format("{0:0.00} MB", (double)fileSize / (1024 * 1024));
            }
            if (fileSize >= 1024)
            {
                return string.Format("{0:0.00} KB", (double)fileSize / 1024);
            }
            return string.Format("{0:0.00} bytes", fileSize);
        }
    }
}
