/*
 * Renders a PDF page into a WPF BitmapFrame thumbnail of the given pixel size.
 */
using System;
using System.Windows;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf;

namespace PDFConverter.Extension;

public static class PdfPageEx
{
    /// <summary>
    /// Fills the ARGB bitmap white, renders the page with annotations, writes it out as an
    /// in-memory BMP and decodes that on the UI thread. Dispatcher.Invoke blocks, so image is set
    /// before the method returns, and OnLoad reads the whole stream before the using disposes it.
    /// Any exception yields null.
    /// </summary>
    public static BitmapFrame GetThumbnailBitmapSource(this PdfPage page, int width, int height)
    {
        BitmapFrame image = null;

        try
        {
            using var bitmap = new PdfBitmap(width, height, BitmapFormats.FXDIB_Argb);

            bitmap.FillRect(0, 0, width, height, new FS_COLOR(255, 255, 255));

            page.Render(bitmap, 0, 0, width, height, PageRotate.Normal, RenderFlags.FPDF_ANNOT | RenderFlags.FPDF_THUMBNAIL);

            using var ms = new MemoryStream();
            bitmap.Image.Save(ms, ImageFormat.Bmp);
            ms.Position = 0;

            var action = new Action(() =>
            {
                image = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

            });

            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }
        catch
        {

        }

        return image;
    }

}
