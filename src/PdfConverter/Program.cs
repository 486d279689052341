/*
 * Takes a file path as its first argument, polls until no other process holds that file open or
 * about 60 seconds pass, then writes a JSON record with an id, the name, path and creation day and
 * time. The record goes to reportMessage\<id>.dat under the application directory, replacing any
 * earlier one. It exits without output when there is no argument or the file is missing.
 */
using System;
using System.Text;
using System.IO;
using obox.poco;
using Newtonsoft.Json;

namespace PdfConverter
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args == null || args.Length == 0)
                return;

            string uri = args[0];

            //判断是否IS有效已经生成的pdf
            if (!File.Exists(uri))
            {
                return;
            }

            LoggerHelper.INSTANCE.Clean();

            //文件保存发送给report-sevice
            DateTime start = DateTime.Now;
            TimeSpan ts = TimeSpan.FromSeconds(0);
            // Polls every 100 ms; after 60 seconds it goes on anyway, and a -1 result (file gone)
            // does not end the loop early.
            while (ts.TotalSeconds < 60)
            {
                System.Threading.Thread.Sleep(100);

                //监视IIS没有打开pdf
                if (WindowsHelper.IsFileOccupied(uri) == 0)
                {
                    LoggerHelper.INSTANCE.WriteLine(uri + " >> OK");
                    break;
                }
                ts = DateTime.Now - start;
            }
            LoggerHelper.INSTANCE.WriteLine(uri + " >> MAKE DAT FILE >> " + ts.TotalSeconds + "s");

            string fileName = Path.GetFileName(uri);
            DateTime time = File.GetCreationTime(uri);
            // The yyyyMMdd string becomes an eight-digit integer whose numeric order matches date
            // order.
            int day = Convert.ToInt32(time.ToString("yyyyMMdd"));
            // The id hashes the path text, not the contents, so the same path always maps to the
            // same .dat file.
            string fileId = Md5Helper.GetMD5(uri);

            ReportFileInfo info = new ReportFileInfo();
            info.FileId = fileId;
            info.FileName = fileName;
            info.FilePath = uri;
            info.CreateDay = day;
            info.CreateTime = time;

            string md5sDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "reportMessage\\";
            if (!Directory.Exists(md5sDir))
            {
                Directory.CreateDirectory(md5sDir);
            }
            string file = md5sDir + fileId + ".dat";
            if (File.Exists(file))
            {
                File.Delete(file);
            }            
            string json = JsonConvert.SerializeObject(info);
            LoggerHelper.INSTANCE.WriteLine(uri + " >> " + json);
            File.WriteAllText(file, json, Encoding.Default);
        }
    }
}
