using PdfiumViewer;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 图片处理: page images of an open document, for the grabber queue (Tool/Utils/PDFImageGrabber) and
    /// the page lists.
    /// </summary>
    public static partial class ImageHelp
    {
        private const int ThumbnailWidth = 200;

        /// <summary>
        /// Renders one page with its annotations: a thumbnail 200 pixels wide, the page's own size at
        /// 96 DPI when isAutomaticSize, otherwise at 192 DPI for a sharp full view.
        /// </summary>
        private static System.Drawing.Image RenderPage(PdfDocument document, int pageIndex, bool isThumbnail, bool isAutomaticSize)
        {
            var size = document.PageSizes[pageIndex];
            if (isThumbnail)
            {
                var height = (int)(size.Height * ThumbnailWidth / size.Width);
                return document.Render(pageIndex, ThumbnailWidth, height, 96, 96, PdfRenderFlags.Annotations);
            }
            var dpi = isAutomaticSize ? 96f : 192f;
            return document.Render(pageIndex, dpi, dpi, PdfRenderFlags.Annotations | PdfRenderFlags.CorrectFromDpi);
        }

        /// <summary>
        /// The page (from 0) as a frozen WPF image for the grabber queue, which hands it to any thread.
        /// </summary>
        public static BitmapSource GetImageFromPDFDocument(PdfDocument document, int pageIndex, bool isThumbnail, bool isAutomaticSize)
        {
            using (var image = RenderPage(document, pageIndex, isThumbnail, isAutomaticSize))
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                var frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                return frame;
            }
        }

        /// <summary>
        /// The page (from 0) as a frozen WPF image, rendered off the calling thread and turned by
        /// rotation; null when the page can't be rendered.
        /// </summary>
        public static Task<BitmapImage> GetPDFImageForPageIndex(PdfDocument document, int pageIndex, bool isThumbnail = false, Rotation rotation = Rotation.Rotate0)
        {
            return Task.Run<BitmapImage>(() =>
            {
                if (document == null || pageIndex < 0 || pageIndex >= document.PageCount)
                {
                    return null;
                }
                using (var image = RenderPage(document, pageIndex, isThumbnail, true))
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.Rotation = rotation;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return bitmap;
                }
            });
        }
    }
}
