/*
 * Exposes the native search handle of a PdfFind by reading its private _searchHandle field through
 * ReflectionMagic.
 */
using System;
using ReflectionMagic;
using PDFConverter.Pdf.Net;

namespace PDFConverter.Extension;

public class PdfFindProxy
{
    PdfFind _pdfFind;
    public PdfFindProxy(PdfFind pdfFind)
    {
        _pdfFind = pdfFind;
    }

    public IntPtr SearchHandle => _pdfFind.AsDynamic()._searchHandle;
}
