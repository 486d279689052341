using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Enums;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace PDFConverter.Helper.PDFHelp
{
    /// <summary>
    /// PDF密码: what kind of password a file has, removing it, and the folder for decrypted copies.
    /// </summary>
    public static class PDFPasswordHelp
    {
        /// <summary>
        /// 解密文件夹: the decrypted copies kept while the program runs (deleted at exit).
        /// </summary>
        public static string DecryptFolder => Path.Combine(Path.GetTempPath(), "PDFConverter", "DecryptedFiles");

        /// <summary>
        /// User when the file can't be opened without a password, Owner when it opens but is
        /// encrypted with an edit password, otherwise None.
        /// </summary>
        public static Task<PasswordProtectType> IsPasswordProtected(string filePath)
        {
            return Task.Run(() =>
            {
                PdfReader reader = null;
                try
                {
                    reader = new PdfReader(filePath);
                    return reader.IsEncrypted() ? PasswordProtectType.Owner : PasswordProtectType.None;
                }
                catch (BadPasswordException)
                {
                    return PasswordProtectType.User;
                }
                finally
                {
                    reader?.Close();
                }
            });
        }

        /// <summary>
        /// 解除密码: writes an unprotected copy of sourcePath, opened with the password, to
        /// outPath. Returns an empty string on success, otherwise the reason ("Bad user password"
        /// for a wrong password, a text holding "owner password" when only the open password of a
        /// file with a separate edit password was given).
        /// </summary>
        public static string Decode(string sourcePath, string outPath, string password)
        {
            try
            {
                var reader = string.IsNullOrEmpty(password) ? new PdfReader(sourcePath) : new PdfReader(sourcePath, Encoding.UTF8.GetBytes(password));
                try
                {
                    // Opened with the open password of a file that has another edit password,
                    // iTextSharp refuses the copy with "PdfReader not opened with owner password".
                    CopyAll(reader, outPath);
                }
                finally
                {
                    reader.Close();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                try { if (File.Exists(outPath)) File.Delete(outPath); } catch { }
                return ex.Message;
            }
        }

        /// <summary>
        /// 将所有权密码类型转为无密码类型: copies every page of a file that opens without a
        /// password into outPath, without its encryption. False when the file needs an open
        /// password or can't be read.
        /// </summary>
        public static Task<bool> CopyPDFContent(string sourcePath, string outPath)
        {
            return Task.Run(() =>
            {
                try
                {
                    // iTextSharp refuses to copy pages without the owner password; PDFsharp's
                    // import mode reads them.
                    using (var source = PdfSharp.Pdf.IO.PdfReader.Open(sourcePath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
                    using (var copy = new PdfSharp.Pdf.PdfDocument())
                    {
                        foreach (var page in source.Pages)
                        {
                            copy.AddPage(page);
                        }
                        copy.Save(outPath);
                    }
                    return true;
                }
                catch (Exception)
                {
                    try { if (File.Exists(outPath)) File.Delete(outPath); } catch { }
                    return false;
                }
            });
        }

        private static void CopyAll(PdfReader reader, string outPath)
        {
            using (var stream = new FileStream(outPath, FileMode.Create))
            {
                var document = new Document();
                var copy = new PdfCopy(document, stream);
                document.Open();
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    copy.AddPage(copy.GetImportedPage(reader, page));
                }
                document.Close();
            }
        }
    }
}
