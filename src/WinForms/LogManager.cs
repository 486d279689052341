using System;
using System.IO;

namespace PDFConverter
{
    /// <summary>
    /// Log a message goes to.
    /// </summary>
    public enum LogFile
    {
        Error
    }

    /// <summary>
    /// Appends time-stamped lines to one log file a day beside the program, e.g. Error_20240105.log.
    /// Several worker threads log at once, so writes are serialized.
    /// </summary>
    public class LogManager
    {
        private static readonly object Gate = new object();

        public static string LogPath = AppDomain.CurrentDomain.BaseDirectory;

        public static void WriteLog(LogFile logFile, string msg)
        {
            lock (Gate)
            {
                try
                {
                    string path = Path.Combine(LogPath, logFile + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                    File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + "\r\n");
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
