/*
 * Turns a RecognitionEngineType into the localized name of the recognition engine. Office and WPS
 * each get their own resource key, while Auto, null and any other value show the default
 * "Recognition_engine" text.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    public class EnumDesToInternet : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Null is handled before the cast, because unboxing null to the enum would throw
            // NullReferenceException.
            if (value == null)
            {
                return LanguageHelper.GetValue("Recognition_engine");
            }
            // A non-null value of a different type throws InvalidCastException at this cast.
            var enumdes = (RecognitionEngineType)value;
            switch (enumdes)
            {
                case RecognitionEngineType.Auto:
                    var h =LanguageHelper.GetValue("Recognition_engine");
                    return LanguageHelper.GetValue("Recognition_engine");
                case RecognitionEngineType.Office:
                    return LanguageHelper.GetValue("Recognition_engine_one");
                case RecognitionEngineType.WPS:
                    return LanguageHelper.GetValue("Recognition_engine_two");
                default:
                    return LanguageHelper.GetValue("Recognition_engine");
            }
        }

        /// <summary>
        /// Looks up the enum field whose name matches the value and returns its Description
        /// attribute. If the field has no such attribute, it returns the value's own name.
        /// </summary>
        private string GetEnumDescription(Enum value)
        {
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute));
            if (descriptionAttribute != null)
            {
                return descriptionAttribute.Description;
            }
            return value.ToString();
        }

        /// <summary>
        /// Throws, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
