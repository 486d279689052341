/*
 * Holds a text string together with its list of FS_RECTF rectangles; the constructor sets both
 * once.
 */
using PDFConverter.Pdf;
using PDFConverter.Pdf.Net;

namespace PDFConverter.Extension;

public class PdfTextInfoCache
{
    public PdfTextInfoCache(string text, ReadOnlyList<FS_RECTF> rects)
    {
        Text = text;
        Rects = rects;
    }
    public string Text { get; private set; }

    public ReadOnlyList<FS_RECTF> Rects { get; private set; }
}
