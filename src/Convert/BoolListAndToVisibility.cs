/*
 * Combines a multi-binding into a Visibility that is Visible only when every bound value is a
 * boxed true; anything else gives Collapsed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    public class BoolListAndToVisibility: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Checked first because All on an empty array returns true, which would otherwise show
            // the element with no inputs at all.
            if (values == null || values.Length == 0)
            {
                return Visibility.Collapsed;
            }
            if (values.All(p => p is bool and true))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
    }
}
