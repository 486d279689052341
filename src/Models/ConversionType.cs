/*
 * Conversion directions; each converter class reports exactly one.
 */
namespace PDFConverter.Models
{
    public enum ConversionType
    {
        PdfToWord,
        PdfToImage,
        PdfToExcel,
        WordToPdf,
        ImageToPdf,
        ExcelToPdf
    }
}
