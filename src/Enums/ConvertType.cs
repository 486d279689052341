/*
 * Names every job kind the program runs: conversions into PDF, conversions out of PDF, operations
 * on a PDF itself, and viewer actions such as preview, print and full screen, with OtherConversion
 * last.
 */
namespace PDFConverter.Enums
{
    /// <summary>
    /// 任务的转换/处理类型; ConvertTaskModel.Execute picks the worker by it.
    /// </summary>
    public enum ConvertType
    {
        /// <summary>
        /// Values count up from zero in declaration order, so inserting or reordering members
        /// changes what any stored integer maps to.
        /// </summary>
        Word2PDF,
        Excel2PDF,
        PPT2PDF,
        Image2PDF,
        OFD2PDF,
        CAJ2PDF,
        CAD2PDF,
        HTML2PDF,
        TXT2PDF,
        PDF2Word,
        PDF2Excel,
        PDF2PPT,
        PDF2Image,
        PDF2TXT,
        PDF2Html,
        PDF2CAD,
        PDFMerge,
        PDFSplit,
        PDFEncrypt,
        PDFDecrypt,
        PDFAddWatermark,
        PDFCompress,
        PDFRotate,
        PDFImageExtraction,
        PDFExportPage,
        PDFPageEdit,
        PDFEdit,
        PDFPreview,
        PDFPrint,
        PDFFullScreen,
        PDFTranslation,
        OtherConversion,
    }
}
