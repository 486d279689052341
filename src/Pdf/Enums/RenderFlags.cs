using System;

namespace PDFConverter.Pdf.Enums;

/// <summary>
/// Flags of <see cref="PDFConverter.Pdf.Net.PdfPage"/>.Render: PDFium's FPDF_RENDER flags, plus FPDF_THUMBNAIL, which is
/// the engine's own (a thumbnail leaves out the form fields) and is not handed to PDFium.
/// </summary>
[Flags]
public enum RenderFlags
{
    None = 0,
    FPDF_ANNOT = 0x01,
    FPDF_LCD_TEXT = 0x02,
    FPDF_GRAYSCALE = 0x08,
    FPDF_PRINTING = 0x800,
    FPDF_THUMBNAIL = 0x10000,

    LCD = FPDF_LCD_TEXT,
    Printing = FPDF_PRINTING,
}
