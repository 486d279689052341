/*
 * WPF binding converter that maps a ConversionStatus to a brush for status display, giving each of
 * the four states its own RGB color and gray for anything else.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using PDFConverter.Models;

namespace PDFConverter.Converters
{
    public class StatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new brush is created on every call, so two results for the same status are
            // separate objects.
            if (value is ConversionStatus status)
            {
                return status switch
                {
                    ConversionStatus.Pending => new SolidColorBrush(Color.FromRgb(158, 158, 158)),
                    ConversionStatus.Converting => new SolidColorBrush(Color.FromRgb(33, 150, 243)),
                    ConversionStatus.Completed => new SolidColorBrush(Color.FromRgb(76, 175, 80)),
                    ConversionStatus.Failed => new SolidColorBrush(Color.FromRgb(244, 67, 54)),
                    _ => new SolidColorBrush(Colors.Gray)
                };
            }
            // A null or non-status input gets plain gray rather than the Pending gray of (158,
            // 158, 158).
            return new SolidColorBrush(Colors.Gray);
        }

        /// <summary>
        /// Only one-way bindings are supported; converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
