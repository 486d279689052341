/*
 * Bridges the Pdfium page wrapper to WPF: a test for pages made only of images, rendering into a
 * frozen BitmapSource, and rectangle and colour conversions. IsImagePage walks the page's objects
 * under the shared Pdfium lock; RenderImage draws into a PdfBitmap and copies the pixels out while
 * they are locked.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;

namespace PDFConverter.Pdf.Wpf.Extensions
{
    public static class PdfWpfExtensions
    {
        /// <summary>
        /// Type codes compared with what FPDFPageObj_GetType returns.
        /// </summary>
        private const int TextObject = 1;
        private const int ImageObject = 3;

        /// <summary>The rectangle in whole device pixels.</summary>
        public static System.Drawing.Rectangle ToRectangle(this System.Drawing.RectangleF rectangle) =>
            System.Drawing.Rectangle.Round(rectangle);

        /// <summary>A page of images and no text, such as a scanned page.</summary>
        public static bool IsImagePage(this PdfPage page)
        {
            // The object walk holds PdfCommon.SyncRoot for its whole length, so no other call that
            // takes this lock runs in between.
            lock (PdfCommon.SyncRoot)
            {
                bool image = false;
                int count = Pdfium.FPDFPage_CountObjects(page.Handle);
                for (int i = 0; i < count; i++)
                {
                    int type = Pdfium.FPDFPageObj_GetType(Pdfium.FPDFPage_GetObject(page.Handle, i));
                    if (type == TextObject)
                    {
                        // One text object settles the answer at once. Otherwise the page counts
                        // only if some image was found, so an empty page or one of paths alone
                        // gives false.
                        return false;
                    }
                    image |= type == ImageObject;
                }
                return image;
            }
        }

        /// <summary>The page with its annotations on white, at 96 pixels an inch.</summary>
        public static BitmapSource RenderImage(this PdfPage page) =>
            page.RenderImage((int)(page.Width * 96 / 72), (int)(page.Height * 96 / 72), Colors.White);

        /// <summary>The page with its annotations, width by height pixels, on <paramref name="back"/>.</summary>
        public static BitmapSource RenderImage(this PdfPage page, int width, int height, Color back)
        {
            // Zero or negative sizes, such as from a page of zero width, are raised to one pixel
            // so the bitmap can be made.
            width = System.Math.Max(1, width);
            height = System.Math.Max(1, height);
            using var bitmap = new PdfBitmap(width, height, BitmapFormats.BGRA);
            // The page is drawn over this fill, so back shows wherever the page paints nothing.
            bitmap.FillRect(0, 0, width, height, back.ConvertToFSCOLOR());
            page.Render(bitmap, 0, 0, width, height, PageRotate.Normal, RenderFlags.FPDF_ANNOT | RenderFlags.FPDF_LCD_TEXT);
            var data = bitmap.Image.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // The pixels are copied while locked, and Freeze lets other threads use the
                // result. The unlock in finally runs even if creation throws.
                var source = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, data.Scan0, data.Stride * height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.Image.UnlockBits(data);
            }
        }

        /// <summary>
        /// FS_COLOR takes the channels alpha first, in A, R, G, B order.
        /// </summary>
        public static FS_COLOR ConvertToFSCOLOR(this Color color) => new FS_COLOR(color.A, color.R, color.G, color.B);
    }
}
