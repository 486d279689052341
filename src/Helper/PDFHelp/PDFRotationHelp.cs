using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace PDFConverter.Helper.PDFHelp
{
    /// <summary>
    /// PDF旋转
    /// </summary>
    public static class PDFRotationHelp
    {
        /// <summary>
        /// Turns page i (1-based) clockwise by rotateList[i - 1] degrees (a multiple of 90) on top
        /// of its present rotation; pages past the list's end stay as they are. False when there
        /// is no list.
        /// </summary>
        public static Task<bool> PdfRotation(string sourcePath, string outFilePath, List<int> rotateList)
        {
            return Task.Run(() =>
            {
                if (rotateList == null)
                {
                    return false;
                }
                var reader = new PdfReader(sourcePath);
                try
                {
                    for (int page = 1; page <= reader.NumberOfPages && page <= rotateList.Count; page++)
                    {
                        int angle = ((reader.GetPageRotation(page) + rotateList[page - 1]) % 360 + 360) % 360;
                        reader.GetPageN(page).Put(PdfName.Rotate, new PdfNumber(angle));
                    }
                    using (var stream = new FileStream(outFilePath, FileMode.Create))
                    {
                        var stamper = new PdfStamper(reader, stream);
                        stamper.Close();
                    }
                    return true;
                }
                finally
                {
                    reader.Close();
                }
            });
        }
    }
}
