using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net.Exceptions;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// One page. Its PDFium page (FPDF_LoadPage) opens on first use and closes on <see cref="Dispose"/>; the next use opens
/// it again, so a caller may dispose a page after each use. Changes such as <see cref="Rotation"/> stay in the document.
/// </summary>
public class PdfPage : IDisposable
{
    private IntPtr _handle;
    private PdfText _text;

    internal PdfPage(PdfDocument document, int pageIndex)
    {
        Document = document;
        PageIndex = pageIndex;
    }

    public PdfDocument Document { get; }

    public int PageIndex { get; }

    internal IntPtr Handle
    {
        get
        {
            lock (PdfCommon.SyncRoot)
            {
                if (_handle == IntPtr.Zero)
                {
                    Document.ThrowIfDisposed();
                    _handle = Pdfium.FPDF_LoadPage(Document.Handle, PageIndex);
                    if (_handle == IntPtr.Zero)
                    {
                        throw new PdfiumException(Pdfium.FPDF_GetLastError(), "Page " + PageIndex + " could not be loaded.");
                    }
                    if (Document.FormFill?.Handle is IntPtr form && form != IntPtr.Zero)
                    {
                        Pdfium.FORM_OnAfterLoadPage(_handle, form);
                    }
                }
                return _handle;
            }
        }
    }

    /// <summary>Width in points as displayed, i.e. after the page's rotation.</summary>
    public float Width
    {
        get { lock (PdfCommon.SyncRoot) { return Pdfium.FPDF_GetPageWidthF(Handle); } }
    }

    /// <summary>Height in points as displayed, i.e. after the page's rotation.</summary>
    public float Height
    {
        get { lock (PdfCommon.SyncRoot) { return Pdfium.FPDF_GetPageHeightF(Handle); } }
    }

    /// <summary>The page's /Rotate; setting it changes the document (kept by <see cref="PdfDocument.Save(string, SaveFlags, int)"/>).</summary>
    public PageRotate Rotation
    {
        get { lock (PdfCommon.SyncRoot) { return (PageRotate)Pdfium.FPDFPage_GetRotation(Handle); } }
        set { lock (PdfCommon.SyncRoot) { Pdfium.FPDFPage_SetRotation(Handle, (int)value); } }
    }

    /// <summary>The page's text (FPDFText_LoadPage), loaded on first use.</summary>
    public PdfText Text
    {
        get
        {
            lock (PdfCommon.SyncRoot)
            {
                return _text ??= new PdfText(this, Pdfium.FPDFText_LoadPage(Handle));
            }
        }
    }

    public PdfAnnotationCollection Annots => new PdfAnnotationCollection(this);

    /// <summary>
    /// Draws the page into <paramref name="bitmap"/> at (x, y), scaled to width by height pixels and turned by
    /// <paramref name="rotate"/>, then its form fields where the document has forms (not for a thumbnail).
    /// </summary>
    public void Render(PdfBitmap bitmap, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags)
    {
        lock (PdfCommon.SyncRoot)
        {
            int pdfiumFlags = (int)flags & 0xFFFF;
            Pdfium.FPDF_RenderPageBitmap(bitmap.Handle, Handle, x, y, width, height, (int)rotate, pdfiumFlags);
            IntPtr form = Document.FormFill?.Handle ?? IntPtr.Zero;
            if (form != IntPtr.Zero && !flags.HasFlag(RenderFlags.FPDF_THUMBNAIL))
            {
                Pdfium.FPDF_FFLDraw(form, bitmap.Handle, Handle, x, y, width, height, (int)rotate, pdfiumFlags);
            }
        }
    }

    /// <summary>
    /// Draws the page onto <paramref name="graphics"/> (a printer's, for example) at x, y, width, height in device
    /// pixels: rendered on white into a bitmap of that size, then drawn pixel for pixel.
    /// </summary>
    public void Render(Graphics graphics, int x, int y, int width, int height, PageRotate rotate, RenderFlags flags)
    {
        using var bitmap = new PdfBitmap(width, height, BitmapFormats.BGRA);
        bitmap.FillRect(0, 0, width, height, new FS_COLOR(255, 255, 255));
        Render(bitmap, 0, 0, width, height, rotate, flags);

        GraphicsState state = graphics.Save();
        try
        {
            graphics.ResetTransform();
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.DrawImage(bitmap.Image, new Rectangle(x, y, width, height));
        }
        finally
        {
            graphics.Restore(state);
        }
    }

    /// <summary>Closes the PDFium page so the next use reads it again from the document.</summary>
    public void ReloadPage() => Dispose();

    public void Dispose()
    {
        lock (PdfCommon.SyncRoot)
        {
            _text?.Close();
            _text = null;
            if (_handle != IntPtr.Zero)
            {
                IntPtr form = Document.FormFill?.Handle ?? IntPtr.Zero;
                if (form != IntPtr.Zero)
                {
                    Pdfium.FORM_OnBeforeClosePage(_handle, form);
                }
                Pdfium.FPDF_ClosePage(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }
}
