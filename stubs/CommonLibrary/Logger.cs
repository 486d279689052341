// Stand-in for the outside library CommonLibrary, which no registry serves: its logger, handed on
// to NLog (served), which writes wherever the program's NLog configuration sends it.
namespace CommonLibrary.Log
{
    public static class Logger
    {
        private static readonly NLog.Logger s_logger = NLog.LogManager.GetLogger("CommonLibrary");

        /// <summary>
        /// Logs message at Info level, followed by data when there is some.
        /// </summary>
        public static void LogInfo(string message, object data = null)
        {
            if (data == null)
                s_logger.Info(message);
            else
                s_logger.Info("{0} {1}", message, data);
        }
    }
}
