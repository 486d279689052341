/*
 * Checks, before a conversion runs, that the network is reachable, the input file exists and can
 * be opened for reading, and the save folder exists and accepts a new file. ValidProcession runs
 * these checks in that order and stops at the first failure, returning false with the matching
 * localized ErrorInfo message. On success errorInfo is null.
 */
using System.IO;
using System.Net;
using PDFConverter.Models;

namespace PDFConverter.Helper
{
    public class ValidProcessHelper
    {
        static ValidProcessHelper _Instance = null;
        public static ValidProcessHelper Instance
        {
            get
            {
                // Created on first read, without locking.
                if(_Instance == null)
                {
                    _Instance = new ValidProcessHelper();
                }
                return _Instance;
            }
        }

        public bool ValidProcession(DocumentInfoModel arg, out string errorInfo)
        {
            //网络检查
            if (!IsNetWorkValid())
            {
                errorInfo = ErrorInfo.NetworkException;
                return false;
            }

            //文件不存在报错
            if (!File.Exists(arg.InputFullPath))
            {
                errorInfo = ErrorInfo.FileExisException;
                return false;
            }

            //文件存在写入权限的异常
            if (!IsFileCanAccess(arg.InputFullPath))
            {
                errorInfo = ErrorInfo.FileHasHoldException;
                return false;
            }

            //文件夹不存在异常
            if(!Directory.Exists(arg.SavePath))
            {
                errorInfo = ErrorInfo.DirectoryExisException;
                return false;
            }

            //文件夹无写权限异常
            if (!IsDirectoryCanAccess(arg.SavePath))
            {
                errorInfo = ErrorInfo.DirectoryAccessException;
                return false;
            }

            errorInfo = null;
            return true;
        }

        private bool IsNetWorkValid()
        {
            try
            {
                //创建 WebClient 实例
                using (WebClient myWebClient = new WebClient())
                {
                    // Any failure to open a read stream to a fixed public site, including DNS or
                    // timeout errors, counts as no network; every call makes a live request.
                    using (myWebClient.OpenRead("http://baidu.com"))
                    {
                        //只要能成功访问到 www.baidu.com，就是说明当前网络正常。
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        private bool IsDirectoryCanAccess(string DirPath)
        {
            try
            {
                // A random-named probe file is created with a one-byte buffer and DeleteOnClose,
                // so it is removed when the using block disposes it.
                using (File.Create(Path.Combine(DirPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool IsFileCanAccess(string FilePath)
        {
            try
            {
                // Only IOException, such as a sharing violation, maps to false; other exception
                // types, such as UnauthorizedAccessException, leave this method.
                using (FileStream stream = File.Open(FilePath, FileMode.Open, FileAccess.Read))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //file is locked by another process.
                return false;
            }
            return true;
        }
    }
}
