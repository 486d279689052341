/*
 * Summarises a list of per-page rotation angles as localized text. Null, a non-list value, an
 * empty list or a list of all zeros gives "NoRotation". Otherwise the counts of 90, 180 and 270
 * degree pages are formatted into "RotationSummaryFormat".
 */
using PDFConverter.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    public class PDFRotationModelToFormatString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return LanguageHelper.GetValue("NoRotation");
            }
            if (value is List<int> rotations && rotations.Count > 0)
            {
                // Only 0, 90, 180 and 270 are recognised, and other angles are counted nowhere.
                // For example, [0, 90, 90, 270] yields 2 for 90, 1 for 270 and 0 for 180.
                if (rotations.Count(x => x == 0) == rotations.Count)
                {
                    return LanguageHelper.GetValue("NoRotation");
                }

                int rotate90Count = rotations.Count(x => x == 90);
                int rotate180Count = rotations.Count(x => x == 180);
                int rotate270Count = rotations.Count(x => x == 270);

                // The arguments go in the order 90, 270, 180, so {1} in the format string is the
                // 270 count and {2} the 180 count.
                return string.Format(LanguageHelper.GetValue("RotationSummaryFormat"), rotate90Count, rotate270Count, rotate180Count);
            }
            return LanguageHelper.GetValue("NoRotation");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
