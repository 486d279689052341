/*
 * Writes timestamped lines to a per-day log file in the application base directory and removes log
 * files left from other days. WriteLine builds the file name from a fixed prefix plus the current
 * date, and Clean deletes every matching log except today's; Program calls Clean once before it
 * starts logging.
 */
using System;
using System.IO;

namespace PdfConverter
{
    class LoggerHelper
    {
        public static LoggerHelper INSTANCE = new LoggerHelper();

        /// <summary>
        /// Only a prefix: each WriteLine adds the current yyyyMMdd and ".log", so a call made after
        /// midnight goes to a new file.
        /// </summary>
        private string filePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "pdfConverter_";

        /// <summary>
        /// 写日志.
        /// </summary>
        /// <param name="content">日志内容.</param>
        public void WriteLine(string content)
        {
            try
            {
                // The empty catch means a failed write is lost silently and never reaches the
                // caller.
                File.AppendAllText(this.filePath + DateTime.Now.ToString("yyyyMMdd") + ".log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + content + "\r\n");
            }
            catch
            {
            }
        }

        /// <summary>
        /// 清理日志.
        /// </summary>
        public void Clean()
        {            
            string[] fs = Directory.GetFiles(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "pdfConverter_*.log", SearchOption.TopDirectoryOnly);
            string w = DateTime.Now.ToString("yyyyMMdd") + ".log";
            foreach (string s in fs)
            {
                try
                {
                    // Matching on the date suffix keeps today's file and deletes files for every
                    // other day; a file that can't be deleted is skipped.
                    if (!s.EndsWith(w))
                    {
                        File.Delete(s);
                    }
                }
                catch { }
            }
        }
    }
}
