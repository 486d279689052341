namespace PDFConverter.Pdf.Enums;

/// <summary>
/// How <see cref="PDFConverter.Pdf.Net.PdfDocument"/>.Save writes, PDFium's FPDF_SaveAsCopy flags. These are values,
/// not bits: Incremental | NoIncremental is Remove (FPDF_REMOVE_SECURITY), which writes the document without its
/// encryption.
/// </summary>
public enum SaveFlags
{
    None = 0,
    Incremental = 1,
    NoIncremental = 2,
    Remove = 3,

    INCREMENTAL = Incremental,
    NO_INCREMENTAL = NoIncremental,
    REMOVE_SECURITY = Remove,
}
