/*
 * Turns a ConvertType into Visible for a fixed subset of tools and Collapsed for all others, so an
 * element bound to it appears only for the listed conversions.
 */
using PDFConverter.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 转换工具类型的可见性转换器
    /// </summary>
    internal class ConvertType2VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value is handled before the unboxing cast below, which would otherwise throw.
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            // Any non-null value must be a boxed ConvertType; other types throw on this cast.
            var convertType = (ConvertType)value;
            switch (convertType)
            {
                case ConvertType.PDF2Image:
                case ConvertType.PDF2Word:
                case ConvertType.PDF2Excel:
                case ConvertType.PDF2PPT:
                case ConvertType.PDF2TXT:
                case ConvertType.Word2PDF:
                case ConvertType.Excel2PDF:
                case ConvertType.PPT2PDF:
                case ConvertType.PDFMerge:
                case ConvertType.PDFRotate:
                case ConvertType.PDF2Html:
                    return Visibility.Visible;

                // Unlisted tools, such as HTML2PDF or PDFSplit, fall through to Collapsed.
                default: break;
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
    }
}
