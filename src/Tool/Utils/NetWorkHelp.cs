using System.Net.NetworkInformation;

namespace PDFConverter.Tool.Utils
{
    /// <summary>The machine's network state, told apart from a failing service when a job fails.</summary>
    public static class NetWorkHelp
    {
        /// <summary>True when a network connection other than loopback or tunnel is up.</summary>
        public static bool IsConnectInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
