namespace PDFConverter.Pdf.Enums;

/// <summary>
/// Pixel layouts of a <see cref="PDFConverter.Pdf.Net.PdfBitmap"/>, PDFium's FPDFBitmap_* values (bytes from LSB to MSB).
/// </summary>
public enum BitmapFormats
{
    Gray = 1,
    BGR = 2,
    BGRx = 3,
    BGRA = 4,

    /// <summary>32-bit with alpha, the same layout as <see cref="BGRA"/>.</summary>
    FXDIB_Argb = BGRA,
}
