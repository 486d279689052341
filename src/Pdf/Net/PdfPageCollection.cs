using System;
using System.Collections;
using System.Collections.Generic;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// The pages of a document. Each index keeps one <see cref="PdfPage"/>; a page that was disposed opens again the next
/// time it is used. <see cref="CurrentIndex"/> is the page a viewer shows. <see cref="Insert"/>, <see cref="RemoveAt"/>,
/// <see cref="Move"/> and <see cref="ImportPages"/> change the document's page tree; each page object keeps its page
/// and takes its new index.
/// </summary>
public class PdfPageCollection : IReadOnlyList<PdfPage>
{
    private readonly List<PdfPage> _pages = new List<PdfPage>();
    private readonly PdfDocument _document;
    private int _currentIndex;

    internal PdfPageCollection(PdfDocument document, int count)
    {
        _document = document;
        for (int i = 0; i < count; i++)
        {
            _pages.Add(new PdfPage(document, i));
        }
    }

    public event EventHandler CurrentPageChanged;

    public int Count => _pages.Count;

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

    /// <summary>Inserts a blank page of width by height points at <paramref name="index"/> (FPDFPage_New).</summary>
    public PdfPage Insert(int index, float width, float height)
    {
        CheckIndex(index, Count);
        Change(() =>
        {
            IntPtr page = Pdfium.FPDFPage_New(_document.Handle, index, width, height);
            if (page == IntPtr.Zero)
            {
                throw new Exceptions.PdfiumException(Pdfium.FPDF_GetLastError(), "The page could not be inserted.");
            }
            Pdfium.FPDF_ClosePage(page);
            _pages.Insert(index, new PdfPage(_document, index));
        });
        return _pages[index];
    }

    /// <summary>Deletes the page at <paramref name="index"/> (FPDFPage_Delete).</summary>
    public void RemoveAt(int index)
    {
        CheckIndex(index, Count - 1);
        Change(() =>
        {
            Pdfium.FPDFPage_Delete(_document.Handle, index);
            _pages.RemoveAt(index);
        });
    }

    /// <summary>Moves the page at <paramref name="from"/> so that it ends up at index <paramref name="to"/> (FPDF_MovePages).</summary>
    public void Move(int from, int to)
    {
        CheckIndex(from, Count - 1);
        CheckIndex(to, Count - 1);
        Change(() =>
        {
            if (Pdfium.FPDF_MovePages(_document.Handle, new[] { from }, (UIntPtr)1u, to) == 0)
            {
                throw new Exceptions.PdfiumException(Pdfium.FPDF_GetLastError(), "The page could not be moved.");
            }
            PdfPage page = _pages[from];
            _pages.RemoveAt(from);
            _pages.Insert(to, page);
        });
    }

    /// <summary>
    /// Copies the pages <paramref name="pageIndices"/> of <paramref name="source"/> into this document at
    /// <paramref name="index"/>, in that order (FPDF_ImportPagesByIndex).
    /// </summary>
    public void ImportPages(PdfDocument source, int[] pageIndices, int index)
    {
        CheckIndex(index, Count);
        Change(() =>
        {
            if (Pdfium.FPDF_ImportPagesByIndex(_document.Handle, source.Handle, pageIndices, (UIntPtr)(uint)pageIndices.Length, index) == 0)
            {
                throw new Exceptions.PdfiumException(Pdfium.FPDF_GetLastError(), "The pages could not be imported.");
            }
            for (int i = 0; i < pageIndices.Length; i++)
            {
                _pages.Insert(index + i, new PdfPage(_document, index + i));
            }
        });
    }

    private static void CheckIndex(int index, int max)
    {
        if (index < 0 || index > max)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
    }

    /// <summary>Closes the open pages, changes the page tree, renumbers the pages and keeps the current index in range.</summary>
    private void Change(Action change)
    {
        lock (PdfCommon.SyncRoot)
        {
            _document.ThrowIfDisposed();
            CloseAll();
            change();
            for (int i = 0; i < _pages.Count; i++)
            {
                _pages[i].PageIndex = i;
            }
            if (_currentIndex >= _pages.Count)
            {
                _currentIndex = Math.Max(0, _pages.Count - 1);
                CurrentPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    internal void CloseAll()
    {
        foreach (var page in _pages)
        {
            page.Dispose();
        }
    }

    public IEnumerator<PdfPage> GetEnumerator() => _pages.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
