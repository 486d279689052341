using System.IO;
using System.Windows.Media.Imaging;

namespace PDFConverter.Helper
{
    public static partial class ImageHelp
    {
        /// <summary>
        /// Renders page pageIndex (0-based) of the document: a thumbnail at 36 dpi, an automatic-size
        /// image at screen resolution (96 dpi), otherwise at 144 dpi. The result is frozen, so any
        /// thread may use it.
        /// </summary>
        public static BitmapSource GetImageFromPDFDocument(PdfiumViewer.PdfDocument document, int pageIndex, bool isThumbnail, bool isAutomaticSize)
        {
            float dpi = isThumbnail ? 36 : isAutomaticSize ? 96 : 144;
            System.Drawing.Image image;
            lock (document)
            {
                image = document.Render(pageIndex, dpi, dpi, PdfiumViewer.PdfRenderFlags.Annotations);
            }
            using (image)
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                var frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                return frame;
            }
        }
    }
}
