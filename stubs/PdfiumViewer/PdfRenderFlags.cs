// Stand-in for the PdfiumViewer library (not served by any registry): render options of PdfDocument.Render.
using System;

namespace PdfiumViewer
{
    [Flags]
    public enum PdfRenderFlags
    {
        None = 0,
        /// <summary>Draws annotations (FPDF_ANNOT).</summary>
        Annotations = 0x01,
        /// <summary>Renders in grey (FPDF_GRAYSCALE).</summary>
        Grayscale = 0x08,
        /// <summary>Renders for a printer (FPDF_PRINTING).</summary>
        ForPrinting = 0x800,
        /// <summary>Width and height are in points (1/72 inch) and are scaled to the given DPI; not handed to PDFium.</summary>
        CorrectFromDpi = 0x10000,
    }
}
