using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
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
    private PageRotate _originalRotation;
    private bool _opened;

    internal PdfPage(PdfDocument document, int pageIndex)
    {
        Document = document;
        PageIndex = pageIndex;
    }

    public PdfDocument Document { get; }

    public int PageIndex { get; internal set; }

    /// <summary>The /Rotate the page had when it was first opened.</summary>
    public PageRotate OriginalRotation
    {
        get
        {
            _ = Handle;
            return _originalRotation;
        }
    }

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
                    if (!_opened)
                    {
                        _opened = true;
                        _originalRotation = (PageRotate)Pdfium.FPDFPage_GetRotation(_handle);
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

    /// <summary>
    /// Turns a pixel of a view showing the page at (x, y), width by height, into page points (FPDF_DeviceToPage).
    /// </summary>
    public FS_POINTF DeviceToPage(int x, int y, int width, int height, int deviceX, int deviceY)
    {
        lock (PdfCommon.SyncRoot)
        {
            Pdfium.FPDF_DeviceToPage(Handle, x, y, width, height, 0, deviceX, deviceY, out double px, out double py);
            return new FS_POINTF((float)px, (float)py);
        }
    }

    /// <summary>Turns page points into a pixel of a view showing the page at (x, y), width by height (FPDF_PageToDevice).</summary>
    public System.Drawing.Point PageToDevice(int x, int y, int width, int height, float pageX, float pageY)
    {
        lock (PdfCommon.SyncRoot)
        {
            Pdfium.FPDF_PageToDevice(Handle, x, y, width, height, 0, pageX, pageY, out int dx, out int dy);
            return new System.Drawing.Point(dx, dy);
        }
    }

    /// <summary>
    /// Places <paramref name="image"/> on the page, scaled into <paramref name="rect"/> (page points), and writes the
    /// page's content stream again.
    /// </summary>
    public void AddImage(Bitmap image, FS_RECTF rect)
    {
        using var bitmap = new PdfBitmap(image.Width, image.Height, BitmapFormats.BGRA);
        using (var g = Graphics.FromImage(bitmap.Image))
        {
            g.Clear(Color.White);
            g.DrawImage(image, 0, 0, image.Width, image.Height);
        }
        lock (PdfCommon.SyncRoot)
        {
            IntPtr obj = Pdfium.FPDFPageObj_NewImageObj(Document.Handle);
            IntPtr page = Handle;
            Pdfium.FPDFImageObj_SetBitmap(IntPtr.Zero, 0, obj, bitmap.Handle);
            Pdfium.FPDFPageObj_Transform(obj, rect.right - rect.left, 0, 0, rect.top - rect.bottom, rect.left, rect.bottom);
            Pdfium.FPDFPage_InsertObject(page, obj);
            GenerateContent();
        }
    }

    /// <summary>
    /// Writes <paramref name="text"/> on the page, its baseline starting at (x, y) in page points, and writes the page's
    /// content stream again. The font is the installed file of <paramref name="fontFamily"/> in that style
    /// (<see cref="InstalledFonts"/>), embedded as TrueType, as a CID font when the text goes beyond Latin-1; where the
    /// family is not installed (or not given) it is the standard Helvetica in that style.
    /// </summary>
    public void AddText(string text, float x, float y, float fontSize, FS_COLOR color, string fontFamily = null, bool bold = false, bool italic = false)
    {
        lock (PdfCommon.SyncRoot)
        {
            string file = InstalledFonts.Find(fontFamily, bold, italic);
            IntPtr font = file == null ? IntPtr.Zero : Document.LoadFont(file, text.Any(c => c > 0xFF));
            string standard = "Helvetica" + (bold ? (italic ? "-BoldOblique" : "-Bold") : italic ? "-Oblique" : string.Empty);
            IntPtr obj = font != IntPtr.Zero
                ? Pdfium.FPDFPageObj_CreateTextObj(Document.Handle, font, fontSize)
                : Pdfium.FPDFPageObj_NewTextObj(Document.Handle, standard, fontSize);
            Pdfium.FPDFText_SetText(obj, text);
            Pdfium.FPDFPageObj_SetFillColor(obj, (uint)color.R, (uint)color.G, (uint)color.B, (uint)color.A);
            Pdfium.FPDFPageObj_Transform(obj, 1, 0, 0, 1, x, y);
            Pdfium.FPDFPage_InsertObject(Handle, obj);
            GenerateContent();
        }
    }

    /// <summary>
    /// Replaces <paramref name="count"/> characters of the page text from <paramref name="index"/> with
    /// <paramref name="replacement"/>, and writes the content stream again: the text object that holds the first
    /// character gets the replacement in their place, the others that hold some of them (a selection over several text
    /// objects of a line or paragraph) lose those characters. False when the range goes past the page text, its first
    /// character is in no text object, or an object's text does not read as the page text.
    /// </summary>
    public bool ReplaceText(int index, int count, string replacement)
    {
        lock (PdfCommon.SyncRoot)
        {
            IntPtr textPage = Text.Handle;
            if (index + count > Text.CountChars || Pdfium.FPDFText_GetTextObject(textPage, index) == IntPtr.Zero)
            {
                return false;
            }
            var edits = new List<KeyValuePair<IntPtr, string>>();
            for (int i = index, end; i < index + count; i = end)
            {
                IntPtr obj = Pdfium.FPDFText_GetTextObject(textPage, i);
                end = i + 1;
                while (end < index + count && Pdfium.FPDFText_GetTextObject(textPage, end) == obj)
                {
                    end++;
                }
                if (obj == IntPtr.Zero)
                {
                    continue;   // a space or line break PDFium adds between text objects
                }
                int start = i;
                while (start > 0 && Pdfium.FPDFText_GetTextObject(textPage, start - 1) == obj)
                {
                    start--;
                }
                int length = (int)(ulong)Pdfium.FPDFTextObj_GetText(obj, textPage, null, UIntPtr.Zero);
                var buffer = new byte[length];
                Pdfium.FPDFTextObj_GetText(obj, textPage, buffer, (UIntPtr)(uint)length);
                string text = System.Text.Encoding.Unicode.GetString(buffer, 0, Math.Max(0, length - 2));
                string before = Text.GetText(start, i - start);
                if (!text.StartsWith(before, StringComparison.Ordinal) || text.Length < before.Length + end - i)
                {
                    return false;
                }
                edits.Add(new KeyValuePair<IntPtr, string>(obj, before + (edits.Count == 0 ? replacement : string.Empty) + text.Substring(before.Length + end - i)));
            }
            foreach (var edit in edits)
            {
                Pdfium.FPDFText_SetText(edit.Key, edit.Value);
            }
            GenerateContent();
            return true;
        }
    }

    private void GenerateContent()
    {
        Pdfium.FPDFPage_GenerateContent(Handle);
        _text?.Close();
        _text = null;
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
