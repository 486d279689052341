/*
 * Renders one PDF page as a WPF BitmapImage at the screen's current DPI. The bound value is the
 * page index. The converter parameter picks which shared data context supplies the document.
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
    public class ImageDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                                          System.Globalization.CultureInfo culture)
        {
            PdfDocument doc;
            // The parameter must parse as an integer; null or non-numeric text throws here. 0
            // selects the preview control's document, and any other number selects the document
            // control's.
            if(int.Parse(parameter.ToString())== 0)
            {
                doc = PdfDocPreviewControlView._dataContext.CurrentPreviewPdfDocument;
            }
            else
            {
                doc = PdfDocumentControlView._dataContext.CurrentPreviewPdfDocument;
            }

            var dpi = GetDpiHelper.GetCurrentDpi();

            var bitmapImage = new BitmapImage();

            // The value must be a boxed int page index, or the cast throws. Passing the screen DPI
            // with CorrectFromDpi renders at the pixel size the display needs.
            using (var image = doc.Render((int)value, (float)dpi.HorizontalDpi, (float)dpi.VerticalDpi, PdfRenderFlags.CorrectFromDpi))
            {
                // 将图像转换为流
                using (var memoryStream = new MemoryStream())
                {
                    image.Save(memoryStream, ImageFormat.Jpeg);
                    // The stream is rewound so BitmapImage reads the JPEG from its first byte.
                    memoryStream.Position = 0;

                    //WPF 显示的图像
                    bitmapImage.BeginInit();
                    // OnLoad makes EndInit decode the whole image at once, so the bitmap stays
                    // valid after the using blocks dispose the stream and the rendered image.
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
