/*
 * WPF binding converter that maps a ConversionType value to a display label, such as "PDF → Word";
 * it converts one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PDFConverter.Models;

namespace PDFConverter.Converters
{
    public class ConversionTypeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or any non-ConversionType value skips the switch and gets the same fallback
            // label as an unlisted enum value.
            if (value is ConversionType type)
            {
                return type switch
                {
                    ConversionType.PdfToWord => "PDF → Word",
                    ConversionType.PdfToImage => "PDF → 图片",
                    ConversionType.PdfToExcel => "PDF → Excel",
                    ConversionType.WordToPdf => "Word → PDF",
                    ConversionType.ImageToPdf => "图片 → PDF",
                    ConversionType.ExcelToPdf => "Excel → PDF",
                    _ => "未知"
                };
            }
            return "未知";
        }

        /// <summary>
        /// Binding back from text is not supported, so this converter should only be used in
        /// one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
