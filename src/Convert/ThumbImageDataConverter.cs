/*
 * Renders a small thumbnail of one PDF page as a WPF BitmapImage. It follows the same flow as
 * ImageDataConverter, but renders at a fixed 15 DPI instead of the screen DPI. The bound value is
 * the page index, and the parameter chooses the preview control's document (0) or the document
 * control's (other numbers).
 */
using PDFConverter.Helper;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using PDFConverter.Views.ControlViews;
using PdfiumViewer;

namespace PDFConverter.Convert
{
    public class ThumbImageDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                                          System.Globalization.CultureInfo culture)
        {
            PdfDocument doc;
            // The parameter must parse as an integer, or this throws.
            if (int.Parse(parameter.ToString()) == 0)
            {
                doc = PdfDocPreviewControlView._dataContext.CurrentPreviewPdfDocument;
            }
            else
            {
                doc = PdfDocumentControlView._dataContext.CurrentPreviewPdfDocument;
            }

            var bitmapImage = new BitmapImage();

            // 15 DPI in both directions, so a page 8.5 inches wide comes out about 128 pixels
            // wide. The value must be a boxed int page index.
            using (var image = doc.Render((int)value, 15f, 15f, PdfRenderFlags.CorrectFromDpi))
            {
                // 将图像转换为流
                using (var memoryStream = new MemoryStream())
                {
                    image.Save(memoryStream, ImageFormat.Jpeg);
                    memoryStream.Position = 0;

                    //WPF 显示的图像
                    bitmapImage.BeginInit();
                    // OnLoad decodes during EndInit, so the bitmap does not depend on the stream,
                    // which is disposed right after.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.EndInit();
                }
            }

            return bitmapImage;
        }


        /// <summary>
        /// Returns a new empty BitmapImage instead of a page index.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return new BitmapImage();
        }
    }
}
