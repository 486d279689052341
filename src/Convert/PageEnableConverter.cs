/*
 * Returns true when the bound value's text parses as an integer greater than zero. Null,
 * non-numeric, zero and negative values give false.
 */
using System;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    //尺寸选中是否可用
    internal class PageEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            if (value == null)
            {
                return result;
            }

            // Parses value.ToString(), so a string "3", an int 3 or a long 3 all give true, while
            // "2.5" fails to parse and gives false.
            if (int.TryParse(value.ToString(), out int num))
            {
                if (num <= 0)
                {
                    return result;
                }
                result = true;
            }
            else
            {
                return result;
            }

            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
    }
}
