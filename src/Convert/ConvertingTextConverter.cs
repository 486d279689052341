/*
 * A one-way WPF converter that maps a ConvertType to the localized status text shown while a task
 * runs. Almost every branch returns the "TaskStatusProcessing" text. The exceptions are PDFPreview
 * and PDFEdit, which return an empty string. A value that is not a ConvertType also gets the
 * processing text. ConvertBack throws, so bindings must not write back through it.
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    internal class ConvertingTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test guards the cast in the switch below. Null or any other type skips the
            // switch and takes the processing text at the end, so the binding does not throw here.
            if (value is ConvertType)
            {
                switch ((ConvertType)value)
                {
                    // All format conversions share one label. The separate cases that follow
                    // return the same key as well, so only PDFPreview and PDFEdit change what is
                    // displayed.
                    case ConvertType.HTML2PDF:
                    case ConvertType.PDF2Image:
                    case ConvertType.PDF2Word:
                    case ConvertType.PDF2Excel:
                    case ConvertType.PDF2PPT:
                    case ConvertType.PDF2TXT:
                    case ConvertType.Image2PDF:
                    case ConvertType.Word2PDF:
                    case ConvertType.Excel2PDF:
                    case ConvertType.PPT2PDF:
                    case ConvertType.TXT2PDF:
                    case ConvertType.OFD2PDF:
                    case ConvertType.CAD2PDF:
                    case ConvertType.CAJ2PDF:
                    case ConvertType.PDF2Html:
                    case ConvertType.PDF2CAD:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    case ConvertType.PDFSplit:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    case ConvertType.PDFMerge:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    case ConvertType.PDFPageEdit:
                        return LanguageHelper.GetValue("TaskStatusProcessing") ;
                    case ConvertType.PDFExportPage:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    case ConvertType.PDFEncrypt:
                        return LanguageHelper.GetValue("TaskStatusProcessing") ;
                    case ConvertType.PDFDecrypt:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    case ConvertType.PDFAddWatermark:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    // Preview returns an empty string rather than a status, so a bound text
                    // element shows nothing for this type; PDFEdit below does the same.
                    case ConvertType.PDFPreview:
                        return "";
                    case ConvertType.PDFImageExtraction:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    case ConvertType.PDFRotate:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    case ConvertType.PDFEdit:
                        return "";
                    case ConvertType.PDFCompress:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                    // Any enum value not listed above falls back to the processing text.
                    default:
                        return LanguageHelper.GetValue("TaskStatusProcessing");
                }
            }
            return LanguageHelper.GetValue("TaskStatusProcessing");
        }

        /// <summary>
        /// Throws NotImplementedException, so this converter only suits OneWay bindings; a TwoWay
        /// binding would throw when the target pushes a value back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
