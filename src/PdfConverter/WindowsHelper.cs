/*
 * Checks whether a file is held open elsewhere by trying to open it through Win32 _lopen for
 * read/write with no sharing restriction. It returns 1 when the open fails, -1 when the file is
 * missing, and 0 after closing a successful handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfConverter
{
    public class WindowsHelper
    {
        public static IntPtr HFILE_ERROR = new IntPtr(-1);
        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x40;       

        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// 判断文件是否正在被打开，即使只读也属于打开
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>1：打开 0：未打开 -1：文件不存在</returns>
        public static int IsFileOccupied(string path)
        {
            //文件不存在
            if (!File.Exists(path))
            {
                return -1; 
            }

            // Any failed open, such as one denied for lack of rights, is also reported as 1.
            IntPtr vHandle = _lopen(path, OF_READWRITE | OF_SHARE_DENY_NONE);
            if (vHandle == HFILE_ERROR)
            {
                return 1;
            }
            // Closing the handle keeps the check itself from holding the file open.
            CloseHandle(vHandle);

            return 0;
        }
    }
}
