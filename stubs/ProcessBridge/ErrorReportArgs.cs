// Stand-in for the outside library ProcessBridge (see ProcessDaemonCommandClient.cs): the error
// report that its caller fills.
namespace ProcessBridge.Models
{
    public class ErrorReportArgs
    {
        public string AppName { get; set; }

        public string ErrorStr { get; set; }
    }
}
