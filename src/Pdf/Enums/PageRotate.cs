namespace PDFConverter.Pdf.Enums;

/// <summary>
/// Page rotation in quarter turns clockwise, as PDFium's FPDFPage_GetRotation, FPDFPage_SetRotation and
/// FPDF_RenderPageBitmap count it.
/// </summary>
public enum PageRotate
{
    Normal = 0,
    Rotate90 = 1,
    Rotate180 = 2,
    Rotate270 = 3,

    Clockwise270Degrees = Rotate270,
}
