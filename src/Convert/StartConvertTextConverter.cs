/*
 * Picks the localized start-button caption for the current ConvertType. All file-format
 * conversions share "StartConversion". Split, merge, page edit, export, encrypt, decrypt,
 * watermark, image extraction, rotate, content edit and compress each map to their own key. Values
 * that are not ConvertType, and enum values with no case, also get "StartConversion".
 */
using PDFConverter.Enums;
using PDFConverter.Helper;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    internal class StartConvertTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test before the cast stops null or other types from throwing; they take the
            // fallback at the end.
            if (value is ConvertType)
            {
                switch ((ConvertType)value)
                {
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
                        return LanguageHelper.GetValue("StartConversion");
                    case ConvertType.PDFSplit:
                        return LanguageHelper.GetValue("StartSplit");
                    case ConvertType.PDFMerge:
                        return LanguageHelper.GetValue("StartMerging");
                    // Page editing is captioned with the Delete text rather than a start label.
                    case ConvertType.PDFPageEdit:
                        return LanguageHelper.GetValue("Delete");
                    case ConvertType.PDFExportPage:
                        return LanguageHelper.GetValue("PdfExportPage");
                    case ConvertType.PDFEncrypt:
                        return LanguageHelper.GetValue("BtnStartEncrypt");
                    case ConvertType.PDFDecrypt:
                        return LanguageHelper.GetValue("BtnStartDecrypt");
                    case ConvertType.PDFAddWatermark:
                        return LanguageHelper.GetValue("EditorAddWatermark");
                    // Preview shows the same caption as adding a watermark.
                    case ConvertType.PDFPreview:
                        return LanguageHelper.GetValue("EditorAddWatermark");
                    case ConvertType.PDFImageExtraction:
                        return LanguageHelper.GetValue("EditorExtractImages");
                    case ConvertType.PDFRotate:
                        return LanguageHelper.GetValue("EditorRotate");
                    case ConvertType.PDFEdit:
                        return LanguageHelper.GetValue("EditorContentEdit");
                    case ConvertType.PDFCompress:
                        return LanguageHelper.GetValue("Compress");
                    // Any enum value not listed above gets the generic conversion caption.
                    default:
                        return LanguageHelper.GetValue("StartConversion");
                }
            }
            return LanguageHelper.GetValue("StartConversion");
        }

        /// <summary>
        /// Throws NotImplementedException, so only OneWay bindings may use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
