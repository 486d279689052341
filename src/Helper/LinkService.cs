using System.Diagnostics;
using Torlavex.Common.TorlavexDev;

namespace PDFConverter.Helper
{
    /// <summary>Opens the links of the company and contact pages (web, mailto:) with the system's handler.</summary>
    public class LinkService
    {
        public void Link(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, "Link");
            }
        }
    }
}
