using System;
using System.Collections;
using System.Collections.Generic;
using PDFConverter.Pdf.Enums;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// The annotations of a page (FPDFPage_GetAnnotCount / FPDFPage_GetAnnot).
/// </summary>
public class PdfAnnotationCollection : IEnumerable<PdfAnnotation>
{
    private readonly PdfPage _page;

    internal PdfAnnotationCollection(PdfPage page)
    {
        _page = page;
    }

    public int Count
    {
        get { lock (PdfCommon.SyncRoot) { return Pdfium.FPDFPage_GetAnnotCount(_page.Handle); } }
    }

    public PdfAnnotation this[int index] => new PdfAnnotation(_page, index);

    public IEnumerator<PdfAnnotation> GetEnumerator()
    {
        int count = Count;
        for (int i = 0; i < count; i++)
        {
            yield return this[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// One annotation of a page; each access opens it in PDFium and closes it again.
/// </summary>
public class PdfAnnotation
{
    private readonly PdfPage _page;
    private readonly int _index;

    internal PdfAnnotation(PdfPage page, int index)
    {
        _page = page;
        _index = index;
    }

    /// <summary>The annotation's /F flags; setting them changes the document.</summary>
    public AnnotationFlags Flags
    {
        get => (AnnotationFlags)Use(annot => Pdfium.FPDFAnnot_GetFlags(annot));
        set => Use(annot => Pdfium.FPDFAnnot_SetFlags(annot, (int)value));
    }

    private int Use(Func<IntPtr, int> action)
    {
        lock (PdfCommon.SyncRoot)
        {
            IntPtr annot = Pdfium.FPDFPage_GetAnnot(_page.Handle, _index);
            if (annot == IntPtr.Zero)
            {
                return 0;
            }
            try
            {
                return action(annot);
            }
            finally
            {
                Pdfium.FPDFPage_CloseAnnot(annot);
            }
        }
    }
}
