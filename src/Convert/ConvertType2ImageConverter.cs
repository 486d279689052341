/*
 * Maps a ConvertType value to a DrawingImage icon looked up by key in the application resources.
 * Every PDF-source tool shares one icon, and each other source format gets its own. Values not
 * listed in the switch leave the result null, so the bound image shows nothing.
 */
using PDFConverter.Enums;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 转换工具类型的图标转换器
    /// </summary>
    internal class ConvertType2ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays null for any ConvertType without a case below. It is also null if FindResource
            // returns something that is not a DrawingImage, because the as cast yields null
            // instead of throwing.
            DrawingImage img = null;
            // Unboxing cast: the bound value must be a ConvertType, and a null or any other type
            // throws here rather than returning null.
            var convertType = (ConvertType)value;
            switch (convertType)
            {
                case ConvertType.HTML2PDF:
                case ConvertType.PDF2Image:
                case ConvertType.PDF2Word:
                case ConvertType.PDF2Excel:
                case ConvertType.PDF2PPT:
                case ConvertType.PDF2TXT:
                case ConvertType.PDFSplit:
                case ConvertType.PDFMerge:
                case ConvertType.PDFEncrypt:
                case ConvertType.PDFDecrypt:
                case ConvertType.PDFAddWatermark:
                case ConvertType.PDFImageExtraction:
                case ConvertType.PDFRotate:
                case ConvertType.PDF2Html:
                case ConvertType.PDFCompress:
                    // Application.FindResource throws ResourceReferenceKeyNotFoundException when
                    // the key is absent, so each key used in this switch must be defined where the
                    // application can find it.
                    img = Application.Current.FindResource("icon_colorful_Pdf") as DrawingImage;
                    break;
                case ConvertType.Word2PDF:
                    img = Application.Current.FindResource("icon_colorful_word") as DrawingImage;
                    break;
                case ConvertType.Excel2PDF:
                    img = Application.Current.FindResource("icon_colorful_excel") as DrawingImage;
                    break;
                case ConvertType.PPT2PDF:
                    img = Application.Current.FindResource("icon_colorful_ppt") as DrawingImage;
                    break;
                case ConvertType.Image2PDF:
                    img = Application.Current.FindResource("icon_colorful_img") as DrawingImage;
                    break;
                case ConvertType.OFD2PDF:
                    img = Application.Current.FindResource("icon_colorful_ofd") as DrawingImage;
                    break;
                case ConvertType.CAD2PDF:
                    img = Application.Current.FindResource("icon_colorful_cad") as DrawingImage;
                    break;
                case ConvertType.CAJ2PDF:
                    img = Application.Current.FindResource("icon_colorful_caj") as DrawingImage;
                    break;
            }
            return img;
        }

        /// <summary>
        /// One-way only; DoNothing tells the binding engine to leave the source untouched.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
