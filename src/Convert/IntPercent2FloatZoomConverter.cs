/*
 * Converts between an integer percentage and a float zoom factor; for example, 150 becomes 1.5f
 * and 1.5f becomes 150. Input of any other type yields 1.0f one way and 100 the other.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 整型百分比数转换为Zoom实际值
    /// </summary>
    internal class IntPercent2FloatZoomConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            if (value is int val)
            {
                // Float division, so 125 gives 1.25f rather than the integer 1.
                return val / 100f;
            }
            return 1.0f;
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            int r;
            if (value is float v)
            {
                try
                {
                    // Convert.ToInt32 rounds instead of truncating. A product outside the int
                    // range, or NaN, throws OverflowException, which the catch turns into 100.
                    r = System.Convert.ToInt32(v * 100);
                }
                catch
                {
                    r = 100; //默认值
                }
            }
            else
            {
                return 100;
            }
            return r;
        }
    }
}
