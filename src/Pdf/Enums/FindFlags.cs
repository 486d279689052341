using System;

namespace PDFConverter.Pdf.Enums;

/// <summary>
/// Search options of <see cref="PDFConverter.Pdf.Net.PdfText"/>.Find, PDFium's FPDFText_FindStart flags.
/// </summary>
[Flags]
public enum FindFlags
{
    None = 0,
    MatchCase = 1,
    MatchWholeWord = 2,
    Consecutive = 4,
}
