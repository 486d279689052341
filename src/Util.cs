/*
 * Provides static helpers for a file converter. They map a path's extension to a FileType and
 * collect every file under a folder into a caller's list. They also report whether the system is
 * Windows XP and create the missing folders above a file path. The helpers share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PDFConverter
{
    class Util
    {
        // 根据文件获取文件类型
        public static FileType GetFileTypeByName(string filePathName)
        {
            // The extension includes the dot and is lower-cased, so "Report.DOCX" gives ".docx"
            // and maps to DOCX; a path with no extension gives "" and falls to UNKNOWN.
            string extension = Path.GetExtension(filePathName).ToLower();
            FileType fileType = FileType.UNKNOWN;
            switch (extension)
            {
                case ".pdf":
                    fileType = FileType.PDF;
                    break;
                case ".xls":
                    fileType = FileType.XLS;
                    break;
                case ".xlsx":
                    fileType = FileType.XLSX;
                    break;
                case ".doc":
                    fileType = FileType.DOC;
                    break;
                case ".docx":
                    fileType = FileType.DOCX;
                    break;
                case ".ppt":
                    fileType = FileType.PPT;
                    break;
                case ".pptx":
                    fileType = FileType.PPTX;
                    break;
                case ".jpg":
                    fileType = FileType.JPG;
                    break;
                case ".gif":
                    fileType = FileType.GIF;
                    break;
                case ".bmp":
                    fileType = FileType.BMP;
                    break;
                case ".png":
                    fileType = FileType.PNG;
                    break;
                case ".tif":
                    fileType = FileType.TIF;
                    break;
                case ".cgm":
                    fileType = FileType.CGM;
                    break;
                // Only the exact extension ".epum" reaches this case.
                case ".epum":
                    fileType = FileType.EPUM;
                    break;
                case ".html":
                    fileType = FileType.HTML;
                    break;
                case ".mht":
                    fileType = FileType.MHT;
                    break;
                case ".pcl":
                    fileType = FileType.PCL;
                    break;
                case ".pdfa":
                    fileType = FileType.PDFA;
                    break;
                case ".svg":
                    fileType = FileType.SVG;
                    break;
                case ".tex":
                    fileType = FileType.TEX;
                    break;
                case ".txt":
                    fileType = FileType.TXT;
                    break;
                case ".xml":
                    fileType = FileType.XML;
                    break;
                case ".xps":
                    fileType = FileType.XPS;
                    break;
                default:
                    break;
            }
            return fileType;
        }

        // 查找目录下面所有的文件
        public static void FindFiles(String dirPath, List<string> fileSet)
        {
            // Walks depth first, so the files of every subdirectory are appended before the files
            // of the folder itself.
            DirectoryInfo dyInfo = new DirectoryInfo(dirPath);
            try
            {
                // Results are appended to the list, which is never cleared, so calling twice with
                // the same list adds duplicates.
                foreach (DirectoryInfo feildInfo in dyInfo.GetDirectories())
                {
                    FindFiles(feildInfo.FullName, fileSet);
                }
                foreach (FileInfo feildInfo in dyInfo.GetFiles())
                {
                    fileSet.Add(feildInfo.FullName);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}", e.Message);
            }
        }

        // 获取操作系统类型
        public static OsVersionType GetOsVersion()
        {
            // Get OperatingSystem information.
            OperatingSystem os = Environment.OSVersion;
            OsVersionType osType = OsVersionType.OS_UNKNOWN;
            // Only NT version 5.1 is recognised; every other Windows version and every other
            // platform returns OS_UNKNOWN.
            if (os.Platform == PlatformID.Win32NT)
            {
                if (os.Version.Major == 5 && os.Version.Minor == 1)
                {
                    osType = OsVersionType.OS_XP;
                }
            }
            return osType;
        }

        // 创建目录
        public static void RecursiveCreateDir(string filefullpath)
        {
            bool exist = false;
            // If the file already exists, no folder is touched.
            if (File.Exists(filefullpath))
            {
                exist = true;
            }
            else
            {
                // Takes everything before the last backslash, so the path must contain one; with
                // none, LastIndexOf returns -1 and Substring throws.
                string dir = filefullpath.Substring(0, filefullpath.LastIndexOf('\\'));
                string[] dirarray = dir.Split('\\');
                // For "C:\a\b\f.pdf" the parts are "C:", "a" and "b"; the loop then creates "C:\a"
                // and "C:\a\b" if they are missing. A single part such as "C:" creates nothing.
                if (dirarray.Length > 1)
                {
                    // The first part, usually a drive, is taken as existing and is never created.
                    string destdir = dirarray[0];
                    for (int i = 1; i < dirarray.Length; i++)
                    {
                        destdir += "\\" + dirarray[i];
                        if (!Directory.Exists(destdir))
                        {
                            Directory.CreateDirectory(destdir);
                        }
                    }
                }
            }
        }
    }
}
