/*
 * Builds the localized description of a page-selection or split setting from a SelectPageModel. It
 * picks the text by the PageSelect mode and fills in that mode's own field: NumberOfPages,
 * SelectRange or SplitEveryNPages.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Models;
using System;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    public class SelectPageModelToFormatString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";
            // Anything that is not a SelectPageModel, including null, yields an empty string.
            if (!(value is SelectPageModel model))
            {
                return result;
            }

            // A PageSelect value without a case leaves the result empty.
            switch (model.PageSelect)
            {
                case PageSelectEnum.SelectByPage:
                    // The text is the split-method label, then the mode label, then NumberOfPages
                    // formatted into SelectedPagesFormat, separated by single spaces.
                    result = $"{LanguageHelper.GetValue("SplitMethod")} {LanguageHelper.GetValue("SelectPages")} {string.Format(LanguageHelper.GetValue("SelectedPagesFormat"), model.NumberOfPages)}";
                    break;
                case PageSelectEnum.FixedPointSplit:
                    result = $"{LanguageHelper.GetValue("SplitMethod")} {LanguageHelper.GetValue("FixedPointSplit")} {string.Format(LanguageHelper.GetValue("SelectedRangeFormat"), model.SelectRange)}";
                    break;
                case PageSelectEnum.OnePerPage:
                    result = $"{LanguageHelper.GetValue("SplitMethod")} {LanguageHelper.GetValue("OneByOne")}";
                    break;
                case PageSelectEnum.SplitEveryNPages:
                    // Only this mode omits the SplitMethod prefix; the whole text comes from the
                    // format filled with the page count.
                    result = $"{string.Format(LanguageHelper.GetValue("SplitEveryNPagesFormat"), model.SplitEveryNPages)}";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Throws, so this converter only works in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
