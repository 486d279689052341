/*
 * The compress page starts on the PDFCompress type. Each accepted file becomes a
 * PDFCompressTaskModel built from the file's full path and the decrypted path, and it is marked
 * PDFCompress.
 */
using PDFConverter.Enums;
using PDFConverter.Models;
using System.IO;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The compress page.
    /// </summary>
    public class PDFCompressViewModel : PdfPageViewModelBase
    {
        public PDFCompressViewModel()
        {
            ShowConvertType = ConvertType.PDFCompress;
        }

        protected override string EventName => "PDF_Compress";

        protected override ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            // The original full path and the decrypted copy's path are passed separately. For an
            // unencrypted file, both are the same path.
            return new PDFCompressTaskModel(fileInfo.FullName, decryptFilePath)
            {
                ConvertType = ConvertType.PDFCompress
            };
        }
    }
}
