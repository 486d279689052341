using System;
using System.Collections.Generic;
using System.Windows.Media;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Plugins;

namespace PDFConverter.EditorPlugins
{
    /// <summary>Lays <see cref="Background"/> over every page (a reading tint such as night or eye-care).</summary>
    public class BackgroundPlugin : PdfEditorPlugin
    {
        private Brush _background;

        public Brush Background
        {
            get => _background;
            set
            {
                _background = value;
                PdfEditor?.UpdateOverlays();
            }
        }

        public override Brush PageTint => _background;
    }

    /// <summary>One match of a search: the characters from <see cref="CharIndex"/> on the page at <see cref="PageIndex"/>.</summary>
    public class SearchTextResult
    {
        public SearchTextResult(int pageIndex, int charIndex, int charsCount, string text, IReadOnlyList<FS_RECTF> rects)
        {
            PageIndex = pageIndex;
            CharIndex = charIndex;
            CharsCount = charsCount;
            Text = text;
            Rects = rects;
        }

        public int PageIndex { get; }

        public int CharIndex { get; }

        public int CharsCount { get; }

        public string Text { get; }

        public IReadOnlyList<FS_RECTF> Rects { get; }
    }

    /// <summary>Finds text in every page of the editor's document; its results feed the find panel's view model.</summary>
    public class NewSearchTextPlugin : PdfEditorPlugin
    {
        public object ViewModel { get; private set; }

        public void SetViewModel(object viewModel) => ViewModel = viewModel;

        public void ClearViewModel() => ViewModel = null;

        public List<SearchTextResult> Search(string text, FindFlags flags) => PdfEditor?.Document == null
            ? new List<SearchTextResult>()
            : SearchDocument(PdfEditor.Document, text, flags);

        /// <summary>Every match of <paramref name="text"/> in <paramref name="document"/>, page by page.</summary>
        public static List<SearchTextResult> SearchDocument(PdfDocument document, string text, FindFlags flags)
        {
            var results = new List<SearchTextResult>();
            if (string.IsNullOrEmpty(text))
            {
                return results;
            }
            foreach (var page in document.Pages)
            {
                var pageText = page.Text;
                using var find = pageText.Find(text, flags, 0);
                while (find.FindNext())
                {
                    var info = pageText.GetTextInfo(find.CharIndex, find.CharsCount);
                    results.Add(new SearchTextResult(page.PageIndex, find.CharIndex, find.CharsCount, info.Text, info.Rects));
                }
            }
            return results;
        }

        /// <summary>Shows the page of <paramref name="result"/>.</summary>
        public void GoTo(SearchTextResult result)
        {
            if (PdfEditor != null)
            {
                PdfEditor.CurrentIndex = result.PageIndex;
            }
        }
    }

    /// <summary>
    /// Replaces found text in the page content: the text object that holds the match's first character gets the
    /// replacement in its place, other text objects the match runs into lose their part of it (<see cref="PdfPage.ReplaceText"/>).
    /// </summary>
    public class ReplaceTextPlugin : PdfEditorPlugin
    {
        public object ViewModel { get; private set; }

        public void SetViewModel(object viewModel) => ViewModel = viewModel;

        public void ClearViewModel() => ViewModel = null;

        public bool Replace(SearchTextResult result, string replacement)
        {
            var document = PdfEditor?.Document;
            if (document == null)
            {
                return false;
            }
            bool done = document.Pages[result.PageIndex].ReplaceText(result.CharIndex, result.CharsCount, replacement);
            PdfEditor.InvalidatePage(result.PageIndex);
            return done;
        }
    }
}
