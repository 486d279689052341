namespace PDFConverter.Models.OtherView;

/// <summary>
/// The conversions of the "other" page and TXT to PDF; each binding model, file filter and output
/// extension is chosen by this value.
/// </summary>
public enum OtherConversionType
{
    PdfToImagePdf,
    PdfToVectorPdf,
    OfdToImage,
    TxtToPdf
}
