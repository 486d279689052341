/*
 * Produces MD5 hex digests, either of a string's bytes in the system default encoding (lowercase
 * hex) or of a file's contents read in 1 MiB chunks (uppercase hex). Program uses the string form
 * on a file path to name its output file.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace PdfConverter
{
    class Md5Helper
    {
        /// <summary>
        /// 计算字符串的Md5.
        /// </summary>
        ///<param name="s"> 字符串.</param>
        ///<returns> Md5码.</returns>
        public static string GetMD5(string s)
        {
            StringBuilder sb = new StringBuilder();
            byte[] b = null;
            MD5 md5 = MD5.Create();
            // Encoding.Default follows the machine's code page, so a path with non-ASCII
            // characters can hash differently on another machine.
            b = md5.ComputeHash(Encoding.Default.GetBytes(s));
            for (int i = 0; i < b.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16-byte hash becomes 32
                // characters.
                sb.Append(b[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 计算文件的MD5校验值.
        /// </summary>
        /// <param name="filepath">文件全路径.</param>
        /// <returns>MD5校验值.</returns>
        public static string GetFileMD5(string filepath)
        {
            // FileShare.Read lets other readers open the file at the same time but makes writers
            // fail while it is open.
            using (FileStream file = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                //以1M为单位，一块一块的读文件，并计算MD5值
                int blockLen = 1048576;
                byte[] block = new byte[blockLen];
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                md5.Initialize();

                long offset = 0;
                while (offset < file.Length)
                {
                    long readLen = blockLen;
                    // For a 2.5 MiB file the chunks are 1 MiB, 1 MiB and 0.5 MiB; only the last,
                    // shorter chunk goes to TransformFinalBlock.
                    if (offset + readLen > file.Length)
                        readLen = file.Length - offset;

                    //读取一块文件
                    file.Read(block, 0, Convert.ToInt32(readLen));

                    //计算一块文件的md5值
                    if (offset + readLen < file.Length)
                        md5.TransformBlock(block, 0, Convert.ToInt32(readLen), block, 0);
                    else
                        md5.TransformFinalBlock(block, 0, Convert.ToInt32(readLen));
                    // Advances by the full block size even after a short last chunk, so offset
                    // ends at or past the file length.
                    offset += blockLen;
                }

                //如果文件不为空，且未读完，证明读取失败，返回null
                if (offset < file.Length)
                    return null;

                // For an empty file the loop never runs, so a zero-length final block is needed
                // before Hash can be read.
                if (file.Length == 0)
                    md5.TransformFinalBlock(block, 0, 0);

                byte[] hash = md5.Hash;
                md5.Clear();
                StringBuilder sb = new StringBuilder(32);
                // "X2" gives uppercase hex, unlike the lowercase output of GetMD5.
                for (int i = 0; i < hash.Length; i++)
                    sb.Append(hash[i].ToString("X2"));

                return sb.ToString();
            }
        }
    }
}
