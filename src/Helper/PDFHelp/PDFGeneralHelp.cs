/*
 * Two PDF jobs run on the thread pool: pulling the images drawn on each page out with PdfPig and
 * ImageSharp, and saving a document again with PDFsharp's compression options. Each method opens
 * its source in one using block, so the document is closed even when a step throws, and the caller
 * gets the result as a Task. The two methods share no state.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SixLabors.ImageSharp;
using System.IO;
using System.Threading.Tasks;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace PDFConverter.Helper.PDFHelp
{
    /// <summary>
    /// PDF通用处理
    /// </summary>
    public static class PDFGeneralHelp
    {
        /// <summary>
        /// 抽取图片: saves every image drawn on the pages into saveDir as
        /// "&lt;name&gt;_&lt;page&gt;_&lt;n&gt;.&lt;ext&gt;" in the given format (jpg, png or bmp; png for any
        /// other) and returns how many were written. Images that can't be decoded are skipped.
        /// </summary>
        public static Task<int> PDFExtractImages(string pdfPath, string saveDir, string saveFileExtension)
        {
            return Task.Run(() =>
            {
                // A null format falls back to png, and " .JPG" becomes "jpg", so the switch below
                // ignores case, spaces and a leading dot.
                string ext = (saveFileExtension ?? "png").Trim().TrimStart('.').ToLowerInvariant();
                string fileName = Path.GetFileNameWithoutExtension(pdfPath);
                Directory.CreateDirectory(saveDir);
                int count = 0;
                using (var document = UglyToad.PdfPig.PdfDocument.Open(pdfPath))
                {
                    foreach (Page page in document.GetPages())
                    {
                        // The counter restarts on every page, so a name is unique only together
                        // with its page number, for example report_2_1 and report_2_2.
                        int index = 0;
                        foreach (IPdfImage pdfImage in page.GetImages())
                        {
                            // TryGetPng turns image data ImageSharp may not read into PNG;
                            // otherwise the raw stream, such as JPEG bytes, is tried as it is.
                            byte[] bytes = pdfImage.TryGetPng(out var png) ? png : pdfImage.RawBytes.ToArray();
                            Image image;
                            try
                            {
                                image = Image.Load(bytes);
                            }
                            catch (System.Exception)
                            {
                                // The counter is raised only after a successful load, so a skipped
                                // image leaves no gap in the numbering and is not counted.
                                continue;
                            }
                            using (image)
                            {
                                string path = Path.Combine(saveDir, $"{fileName}_{page.Number}_{++index}.{ext}");
                                switch (ext)
                                {
                                    case "jpg":
                                    case "jpeg":
                                        image.SaveAsJpeg(path);
                                        break;
                                    case "bmp":
                                        image.SaveAsBmp(path);
                                        break;
                                    default:
                                        // An unknown format such as "gif" is saved as PNG, so
                                        // x_1_1.gif becomes x_1_1.png.
                                        image.SaveAsPng(Path.ChangeExtension(path, "png"));
                                        break;
                                }
                            }
                            // An exception while saving skips this count and faults the returned
                            // task.
                            count++;
                        }
                    }
                }
                return count;
            });
        }

        /// <summary>
        /// PDF压缩: saves the document again with every stream compressed at the best level; a
        /// password opens a protected source and the copy is written without it.
        /// </summary>
        public static Task CompressPDF(string sourcePath, string outFilePath, string password = null)
        {
            return Task.Run(() =>
            {
                using (var document = string.IsNullOrEmpty(password)
                    ? PdfReader.Open(sourcePath, PdfDocumentOpenMode.Modify)
                    : PdfReader.Open(sourcePath, password, PdfDocumentOpenMode.Modify))
                {
                    // These options are read when the document is saved, so they must be set
                    // before Save.
                    document.Options.NoCompression = false;
                    document.Options.CompressContentStreams = true;
                    document.Options.FlateEncodeMode = PdfFlateEncodeMode.BestCompression;
                    document.Options.UseFlateDecoderForJpegImages = PdfUseFlateDecoderForJpegImages.Automatic;
                    document.Options.EnableCcittCompressionForBilevelImages = true;
                    document.Save(outFilePath);
                }
            });
        }
    }
}
