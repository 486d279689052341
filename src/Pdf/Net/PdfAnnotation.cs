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

    /// <summary>
    /// Adds an annotation of PDF subtype <paramref name="subtype"/> (FPDF_ANNOT_* value) over <paramref name="rect"/>
    /// (page points) in <paramref name="color"/>; <paramref name="setup"/> gets the open PDFium annotation for the
    /// rest (attachment points, ink, border, contents). Returns its index.
    /// </summary>
    public int Add(AnnotationTypes subtype, FS_RECTF rect, FS_COLOR color, Action<IntPtr> setup = null)
    {
        lock (PdfCommon.SyncRoot)
        {
            IntPtr annot = Pdfium.FPDFPage_CreateAnnot(_page.Handle, (int)subtype);
            if (annot == IntPtr.Zero)
            {
                throw new Exceptions.PdfiumException(Pdfium.FPDF_GetLastError(), "The annotation could not be created.");
            }
            try
            {
                Pdfium.FPDFAnnot_SetRect(annot, ref rect);
                Pdfium.FPDFAnnot_SetColor(annot, 0, (uint)color.R, (uint)color.G, (uint)color.B, (uint)color.A);
                Pdfium.FPDFAnnot_SetFlags(annot, (int)AnnotationFlags.Print);
                setup?.Invoke(annot);
            }
            finally
            {
                Pdfium.FPDFPage_CloseAnnot(annot);
            }
            return Count - 1;
        }
    }

    /// <summary>Removes the annotation at <paramref name="index"/> (FPDFPage_RemoveAnnot).</summary>
    public bool RemoveAt(int index)
    {
        lock (PdfCommon.SyncRoot) { return Pdfium.FPDFPage_RemoveAnnot(_page.Handle, index) != 0; }
    }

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

    public AnnotationTypes Subtype => (AnnotationTypes)Use(annot => Pdfium.FPDFAnnot_GetSubtype(annot));

    /// <summary>The annotation's /Rect in page points.</summary>
    public FS_RECTF Rect
    {
        get
        {
            FS_RECTF rect = default;
            Use(annot => Pdfium.FPDFAnnot_GetRect(annot, out rect));
            return rect;
        }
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
