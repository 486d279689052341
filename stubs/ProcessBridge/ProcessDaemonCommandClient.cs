// Stand-in for the outside library ProcessBridge, which no registry serves: the client of the
// maker's background daemon. The daemon is a separate program that can't be had here, so no
// command reaches it: every send reports false (not delivered) and changes nothing.
using ProcessBridge.Models;

namespace ProcessBridge
{
    public sealed class ProcessDaemonCommandClient
    {
        public static ProcessDaemonCommandClient Instance { get; } = new ProcessDaemonCommandClient();

        private ProcessDaemonCommandClient()
        {
        }

        /// <summary>
        /// Asks the daemon to set (or clear) this app as the default one. Returns whether the
        /// daemon took the command: always false, as there is no daemon.
        /// </summary>
        public bool SendDefaultAppSetting(string appId, bool isDefault, bool waitForReply)
        {
            return false;
        }

        /// <summary>
        /// Hands an error report to the daemon for sending. Returns whether it was taken: always
        /// false, as there is no daemon.
        /// </summary>
        public bool SendErrorReport(string appId, ErrorReportArgs args, bool waitForReply)
        {
            return false;
        }
    }
}
