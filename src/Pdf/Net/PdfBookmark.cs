using System;
using System.Collections.Generic;
using System.Text;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// An outline entry (FPDFBookmark_*): its title, where it leads and its children.
/// </summary>
public class PdfBookmark
{
    public string Title { get; private set; }

    public PdfDestination Destination { get; private set; }

    public ReadOnlyList<PdfBookmark> Childs { get; private set; }

    /// <summary>Reads the children of <paramref name="parent"/> (the top level for IntPtr.Zero); the caller holds the lock.</summary>
    internal static ReadOnlyList<PdfBookmark> ReadChildren(PdfDocument document, IntPtr parent, int depth)
    {
        var list = new List<PdfBookmark>();
        // The depth and count limits stop a damaged outline whose entries point back at each other.
        for (IntPtr item = Pdfium.FPDFBookmark_GetFirstChild(document.Handle, parent);
             item != IntPtr.Zero && depth < 64 && list.Count < 10000;
             item = Pdfium.FPDFBookmark_GetNextSibling(document.Handle, item))
        {
            list.Add(new PdfBookmark
            {
                Title = ReadTitle(item),
                Destination = PdfDestination.Read(document, item),
                Childs = ReadChildren(document, item, depth + 1),
            });
        }
        return new ReadOnlyList<PdfBookmark>(list);
    }

    private static string ReadTitle(IntPtr item)
    {
        int length = (int)(ulong)Pdfium.FPDFBookmark_GetTitle(item, null, UIntPtr.Zero);
        if (length <= 2)
        {
            return string.Empty;
        }
        var buffer = new byte[length];
        Pdfium.FPDFBookmark_GetTitle(item, buffer, (UIntPtr)(uint)length);
        return Encoding.Unicode.GetString(buffer, 0, length - 2);
    }
}

/// <summary>
/// Where a bookmark leads: the page, and <see cref="Top"/>, the place on it as a fraction of the page height from its
/// top edge (0 top, 1 bottom; null where the destination gives no height).
/// </summary>
public class PdfDestination
{
    public int PageIndex { get; private set; }

    public float? Top { get; private set; }

    internal static PdfDestination Read(PdfDocument document, IntPtr bookmark)
    {
        IntPtr dest = Pdfium.FPDFBookmark_GetDest(document.Handle, bookmark);
        if (dest == IntPtr.Zero)
        {
            IntPtr action = Pdfium.FPDFBookmark_GetAction(bookmark);
            dest = action == IntPtr.Zero ? IntPtr.Zero : Pdfium.FPDFAction_GetDest(document.Handle, action);
        }
        var result = new PdfDestination { PageIndex = 0 };
        if (dest == IntPtr.Zero)
        {
            return result;
        }
        result.PageIndex = Math.Max(0, Pdfium.FPDFDest_GetDestPageIndex(document.Handle, dest));
        if (Pdfium.FPDFDest_GetLocationInPage(dest, out _, out int hasY, out _, out _, out float y, out _) != 0 && hasY != 0
            && Pdfium.FPDF_GetPageSizeByIndexF(document.Handle, result.PageIndex, out FS_SIZEF size) != 0 && size.height > 0)
        {
            result.Top = Math.Min(1f, Math.Max(0f, (size.height - y) / size.height));
        }
        return result;
    }
}
