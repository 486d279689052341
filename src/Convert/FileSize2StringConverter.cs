/*
 * Formats a byte count as a two-decimal string in bytes, KB, MB or GB, using 1024 as the step
 * between units.
 */
using System;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    internal class FileSize2StringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unboxing requires exactly a boxed long. A boxed int throws InvalidCastException
                // here, which is caught below and gives "0.00 bytes".
                long fileSize = (long)value;
                if (fileSize < 0)
                {
                    return string.Format("{0:0.00} bytes", 0);
                }
                else if (fileSize >= 1024 * 1024 * 1024)
                {
                    return string.Format("{0:0.00} GB", (double)fileSize / (1024 * 1024 * 1024));
                }
                else if (fileSize >= 1024 * 1024)
                {
                    return string.Format("{0:0.00} MB", (double)fileSize / (1024 * 1024));
                }
                else if (fileSize >= 1024)
                {
                    // Thresholds are tested from largest down, so 1536 fails the GB and MB tests
                    // and lands here: 1536 / 1024 = 1.5, shown as "1.50 KB".
                    return string.Format("{0:0.00} KB", (double)fileSize / 1024);
                }
                else
                {
                    return string.Format("{0:0.00} bytes", fileSize);
                }
            }
            catch (Exception)
            {
                return string.Format("{0:0.00} bytes", 0);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
