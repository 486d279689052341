using System.Net.NetworkInformation;

namespace PDFConverter.Tool.Utils
{
    /// <summary>
    /// 网络状态
    /// </summary>
    public static class NetWorkHelp
    {
        /// <summary>
        /// Whether any network connection is up (checked on this machine; nothing is sent).
        /// </summary>
        public static bool IsConnectInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
