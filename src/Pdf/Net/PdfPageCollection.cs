using System;
using System.Collections;
using System.Collections.Generic;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// The pages of a document. Each index keeps one <see cref="PdfPage"/>; a page that was disposed opens again the next
/// time it is used. <see cref="CurrentIndex"/> is the page a viewer shows.
/// </summary>
public class PdfPageCollection : IReadOnlyList<PdfPage>
{
    private readonly PdfPage[] _pages;
    private int _currentIndex;

    internal PdfPageCollection(PdfDocument document, int count)
    {
        _pages = new PdfPage[count];
        for (int i = 0; i < count; i++)
        {
            _pages[i] = new PdfPage(document, i);
        }
    }

    public event EventHandler CurrentPageChanged;

    public int Count => _pages.Length;

    public PdfPage this[int index] => _pages[index];

    public int CurrentIndex
    {
        get => _currentIndex;
        set
        {
            if (value < 0 || value >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }
            if (_currentIndex != value)
            {
                _currentIndex = value;
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public PdfPage CurrentPage => Count == 0 ? null : _pages[_currentIndex];

    internal void CloseAll()
    {
        foreach (var page in _pages)
        {
            page.Dispose();
        }
    }

    public IEnumerator<PdfPage> GetEnumerator() => ((IEnumerable<PdfPage>)_pages).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
