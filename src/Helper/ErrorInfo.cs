/*
 * Supplies localized error messages as static properties. Each property looks up a string resource
 * by key in the running WPF application's resources on every read, so the text follows whichever
 * resource dictionaries are loaded at that moment. When no Application is running,
 * Application.Current is null and each property returns null.
 */
namespace PDFConverter.Helper
{
    /// <summary>
    /// Property names and resource keys don't always match: ConvertUnKnowException reads
    /// BaiDuConvertException and TaskCancelled reads UserCancelledTask. A key renamed in the
    /// dictionaries must be renamed here too.
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// 网络不可用
        /// </summary>
        public static string NetworkException { get { return System.Windows.Application.Current?.Resources["NetworkException"].ToString(); } }

        /// <summary>
        /// 文件解析异常 
        /// </summary>
        public static string ConvertException { get { return System.Windows.Application.Current?.Resources["ConvertException"].ToString(); } }

        /// <summary>
        /// 未知的文件转换错误 
        /// </summary>
        public static string ConvertUnKnowException { get { return System.Windows.Application.Current?.Resources["BaiDuConvertException"].ToString(); } }

        /// <summary>
        /// 文件不存在
        /// </summary>
        public static string FileExisException { get { return System.Windows.Application.Current?.Resources["FileExisException"].ToString(); } }

        /// <summary>
        /// 文件夹不存在
        /// </summary>
        public static string DirectoryExisException { get { return System.Windows.Application.Current?.Resources["DirectoryExisException"].ToString(); } }

        /// <summary>
        /// 文件夹无访问权限
        /// </summary>
        public static string DirectoryAccessException { get { return System.Windows.Application.Current?.Resources["DirectoryAccessException"].ToString(); } }
        /// <summary>
        /// 文件被内部更新
        /// </summary>
        public static string FileUpdateException { get { return System.Windows.Application.Current?.Resources["FileUpdateException"].ToString(); } }

        /// <summary>
        /// 文件被外部程序占用
        /// </summary>
        public static string FileHasHoldException { get { return System.Windows.Application.Current?.Resources["FileHasHoldException"].ToString(); } }

        /// <summary>
        /// 用户取消任务
        /// </summary>
        public static string TaskCancelled { get { return System.Windows.Application.Current?.Resources["UserCancelledTask"].ToString(); } }
    }
}
