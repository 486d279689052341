using PdfiumViewer;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 图片处理: page images for the grabber queue (Tool/Utils/PDFImageGrabber).
    /// </summary>
    public static partial class ImageHelp
    {
        private const int ThumbnailWidth = 200;

        /// <summary>
        /// Renders one page with its annotations: a thumbnail 200 pixels wide, the page's own size at
        /// 96 DPI when isAutomaticSize, otherwise at 192 DPI for a sharp full view.
        /// </summary>
        public static System.Drawing.Image GetImageFromPDFDocument(PdfDocument document, int pageIndex, bool isThumbnail, bool isAutomaticSize)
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
    }
}
