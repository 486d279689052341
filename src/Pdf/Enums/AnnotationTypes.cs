/*
 * Each value equals PDFium's FPDF_ANNOT_* number, so casting the native subtype integer gives the
 * matching member.
 */
namespace PDFConverter.Pdf.Enums;

/// <summary>Annotation subtypes, PDFium's FPDF_ANNOT_* values.</summary>
public enum AnnotationTypes
{
    Unknown = 0,
    Text = 1,
    Link = 2,
    FreeText = 3,
    Line = 4,
    Square = 5,
    Circle = 6,
    Polygon = 7,
    Polyline = 8,
    Highlight = 9,
    Underline = 10,
    Squiggly = 11,
    Strikeout = 12,
    Stamp = 13,
    Caret = 14,
    Ink = 15,
}
