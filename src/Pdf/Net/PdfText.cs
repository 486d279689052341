using System;
using System.Collections.Generic;
using PDFConverter.Pdf.Enums;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// A page's text (FPDFText_*): characters in reading order, their rectangles, and search. Closed with its page.
/// </summary>
public class PdfText
{
    private readonly PdfPage _page;
    private IntPtr _handle;

    internal PdfText(PdfPage page, IntPtr handle)
    {
        _page = page;
        _handle = handle;
    }

    public int CountChars
    {
        get { lock (PdfCommon.SyncRoot) { return Pdfium.FPDFText_CountChars(_handle); } }
    }

    /// <summary>The whole text of the page.</summary>
    public string GetText() => GetText(0, CountChars);

    public string GetText(int index, int count)
    {
        if (count <= 0)
        {
            return string.Empty;
        }
        var buffer = new char[count + 1];
        int written;
        lock (PdfCommon.SyncRoot)
        {
            written = Pdfium.FPDFText_GetText(_handle, index, count, buffer);
        }
        // written counts the closing NUL.
        return written <= 1 ? string.Empty : new string(buffer, 0, written - 1);
    }

    /// <summary>The text of count characters from index, with the rectangles (in page points) that cover it.</summary>
    public PdfTextInfo GetTextInfo(int index, int count)
    {
        var rects = new List<FS_RECTF>();
        lock (PdfCommon.SyncRoot)
        {
            int n = Pdfium.FPDFText_CountRects(_handle, index, count);
            for (int i = 0; i < n; i++)
            {
                Pdfium.FPDFText_GetRect(_handle, i, out double left, out double top, out double right, out double bottom);
                rects.Add(new FS_RECTF((float)left, (float)top, (float)right, (float)bottom));
            }
        }
        return new PdfTextInfo(GetText(index, count), new ReadOnlyList<FS_RECTF>(rects));
    }

    internal IntPtr Handle => _handle;

    /// <summary>The index of the character at (x, y) in page points, within the tolerances; -1 where there is none.</summary>
    public int GetCharIndexAtPos(float x, float y, float xTolerance, float yTolerance)
    {
        lock (PdfCommon.SyncRoot) { return Pdfium.FPDFText_GetCharIndexAtPos(_handle, x, y, xTolerance, yTolerance); }
    }

    /// <summary>Starts a search for <paramref name="text"/> from character <paramref name="startIndex"/> (FPDFText_FindStart).</summary>
    public PdfFind Find(string text, FindFlags flags, int startIndex)
    {
        lock (PdfCommon.SyncRoot)
        {
            return new PdfFind(Pdfium.FPDFText_FindStart(_handle, text, (UIntPtr)(uint)flags, startIndex));
        }
    }

    internal void Close()
    {
        if (_handle != IntPtr.Zero)
        {
            Pdfium.FPDFText_ClosePage(_handle);
            _handle = IntPtr.Zero;
        }
    }
}

/// <summary>
/// A run of page text and the rectangles that cover it.
/// </summary>
public class PdfTextInfo
{
    public PdfTextInfo(string text, ReadOnlyList<FS_RECTF> rects)
    {
        Text = text;
        Rects = rects;
    }

    public string Text { get; }

    public ReadOnlyList<FS_RECTF> Rects { get; }
}

/// <summary>
/// A search in a page's text (FPDFText_FindNext/FindPrev); after a hit, <see cref="CharIndex"/> and
/// <see cref="CharsCount"/> give the characters found. Dispose closes it (FPDFText_FindClose).
/// </summary>
public class PdfFind : IDisposable
{
    private IntPtr _searchHandle;

    internal PdfFind(IntPtr searchHandle)
    {
        _searchHandle = searchHandle;
    }

    public bool FindNext()
    {
        lock (PdfCommon.SyncRoot) { return Pdfium.FPDFText_FindNext(_searchHandle) != 0; }
    }

    public bool FindPrev()
    {
        lock (PdfCommon.SyncRoot) { return Pdfium.FPDFText_FindPrev(_searchHandle) != 0; }
    }

    public int CharIndex
    {
        get { lock (PdfCommon.SyncRoot) { return Pdfium.FPDFText_GetSchResultIndex(_searchHandle); } }
    }

    public int CharsCount
    {
        get { lock (PdfCommon.SyncRoot) { return Pdfium.FPDFText_GetSchCount(_searchHandle); } }
    }

    public void Dispose()
    {
        lock (PdfCommon.SyncRoot)
        {
            if (_searchHandle != IntPtr.Zero)
            {
                Pdfium.FPDFText_FindClose(_searchHandle);
                _searchHandle = IntPtr.Zero;
            }
        }
    }
}
