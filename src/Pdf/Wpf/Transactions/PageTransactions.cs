using System;
using System.Collections.Generic;
using System.Linq;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;

namespace PDFConverter.Pdf.Wpf.Transactions
{
    /// <summary>Inserts a blank page of <see cref="PageSize"/> points at <see cref="InsertIndex"/>.</summary>
    public class InsertPageTransaction : ITransaction
    {
        public InsertPageTransaction(int insertIndex, FS_SIZEF pageSize)
        {
            InsertIndex = insertIndex;
            PageSize = pageSize;
        }

        public int InsertIndex { get; }

        public FS_SIZEF PageSize { get; }

        public void Do(PdfDocument document) => document.Pages.Insert(InsertIndex, PageSize.width, PageSize.height);

        public void Undo(PdfDocument document) => document.Pages.RemoveAt(InsertIndex);
    }

    /// <summary>
    /// Deletes the pages of <see cref="PageIndexList"/> (indices before the deletion). Their copies stay in a document of
    /// their own until the transaction is gone, so Undo puts them back where they were.
    /// </summary>
    public class DeletePagesTransaction : ITransaction, IDisposable
    {
        private PdfDocument _deleted;

        public DeletePagesTransaction(IEnumerable<int> pageIndexList)
        {
            PageIndexList = pageIndexList.Distinct().OrderBy(i => i).ToArray();
        }

        public int[] PageIndexList { get; }

        public void Do(PdfDocument document)
        {
            _deleted?.Dispose();
            _deleted = PdfDocument.CreateDocument();
            _deleted.Pages.ImportPages(document, PageIndexList, 0);
            foreach (int index in Enumerable.Reverse(PageIndexList))
            {
                document.Pages.RemoveAt(index);
            }
        }

        public void Undo(PdfDocument document)
        {
            for (int i = 0; i < PageIndexList.Length; i++)
            {
                document.Pages.ImportPages(_deleted, new[] { i }, PageIndexList[i]);
            }
        }

        public void Dispose()
        {
            _deleted?.Dispose();
            _deleted = null;
        }
    }

    /// <summary>Sets the pages of <see cref="PageIndexList"/> to <see cref="Rotation"/>; Undo gives each its old rotation back.</summary>
    public class RotatePagesTransaction : ITransaction
    {
        private PageRotate[] _old;

        public RotatePagesTransaction(IEnumerable<int> pageIndexList, PageRotate rotation)
        {
            PageIndexList = pageIndexList.ToArray();
            Rotation = rotation;
        }

        public int[] PageIndexList { get; }

        public PageRotate Rotation { get; }

        public void Do(PdfDocument document)
        {
            _old = PageIndexList.Select(i => document.Pages[i].Rotation).ToArray();
            foreach (int index in PageIndexList)
            {
                document.Pages[index].Rotation = Rotation;
                document.Pages[index].ReloadPage();
            }
        }

        public void Undo(PdfDocument document)
        {
            for (int i = 0; i < PageIndexList.Length; i++)
            {
                document.Pages[PageIndexList[i]].Rotation = _old[i];
                document.Pages[PageIndexList[i]].ReloadPage();
            }
        }
    }

    /// <summary>
    /// Moves the page at <see cref="OldIndex"/> in front of the page that was at <see cref="NewIndex"/>; a NewIndex of the
    /// page count moves it to the end. So (2, 4) puts page 2 after page 3, and (2, 1) puts it before page 1.
    /// </summary>
    public class PageIndexChangedTransaction : ITransaction
    {
        public PageIndexChangedTransaction(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; }

        public int NewIndex { get; }

        private int FinalIndex => NewIndex > OldIndex ? NewIndex - 1 : NewIndex;

        public void Do(PdfDocument document) => document.Pages.Move(OldIndex, FinalIndex);

        public void Undo(PdfDocument document) => document.Pages.Move(FinalIndex, OldIndex);
    }

    /// <summary>Adds an annotation to a page; Undo removes it again.</summary>
    public class AddAnnotationTransaction : ITransaction
    {
        private readonly Func<PdfPage, int> _add;
        private int _annotIndex = -1;

        public AddAnnotationTransaction(int pageIndex, Func<PdfPage, int> add)
        {
            PageIndex = pageIndex;
            _add = add;
        }

        public int PageIndex { get; }

        public void Do(PdfDocument document) => _annotIndex = _add(document.Pages[PageIndex]);

        public void Undo(PdfDocument document)
        {
            if (_annotIndex >= 0)
            {
                document.Pages[PageIndex].Annots.RemoveAt(_annotIndex);
            }
        }
    }
}
