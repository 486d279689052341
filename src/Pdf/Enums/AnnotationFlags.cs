using System;

namespace PDFConverter.Pdf.Enums;

/// <summary>
/// An annotation's /F flags (PDF 32000 12.5.3), as FPDFAnnot_GetFlags and FPDFAnnot_SetFlags read and write them.
/// </summary>
[Flags]
public enum AnnotationFlags
{
    None = 0,
    Invisible = 1,
    Hidden = 2,
    Print = 4,
}
