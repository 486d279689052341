/*
 * Runs the editor's page transactions and its text and annotation edits directly on the engine's
 * document. Each result is checked after saving with NoIncremental and loading the file again.
 * Judging by the asserts, the file from TestPdf.Write has a 612-wide first page with the text
 * "Hello PDFium engine" and a 300-wide second page. Undo runs in the reverse order of Do, because
 * each transaction's page indices refer to the document as the step before left it.
 */
using System.Linq;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Extensions;
using PDFConverter.Pdf.Wpf.Transactions;
using Xunit;

namespace PDFConverter.Tests
{
    // The editor's page transactions (insert, rotate, move, delete) done on the engine, saved, reloaded, then undone.
    public class PdfEditorTransactionTests
    {
        /// <summary>
        /// A full, non-incremental save followed by a reload shows that the edits are in the
        /// written file and not only in memory.
        /// </summary>
        private static PdfDocument SaveAndReload(PdfDocument doc)
        {
            string path = TestPdf.TempPath(".pdf");
            doc.Save(path, SaveFlags.NoIncremental);
            return PdfDocument.Load(path);
        }

        private static float[] Widths(PdfDocument doc) => doc.Pages.Select(p => p.Width).ToArray();

        [Fact]
        public void PageTransactionsSaveAndUndo()
        {
            using var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf")));
            // Starting from 612 and 300, the steps insert a 100 x 150 page at 1 and rotate index
            // 2, which is the 300-wide page. They then move index 0 to 3 and delete the new index
            // 0, which is the inserted page.
            var transactions = new ITransaction[]
            {
                new InsertPageTransaction(1, new FS_SIZEF(100, 150)),   // 612, 100, 300
                new RotatePagesTransaction(new[] { 2 }, PageRotate.Rotate90),
                new PageIndexChangedTransaction(0, 3),                // 100, 300, 612: page 1 goes to the end
                new DeletePagesTransaction(new[] { 0 }),               // 300, 612
            };
            foreach (var transaction in transactions)
            {
                transaction.Do(doc);
            }
            using (var saved = SaveAndReload(doc))
            {
                // The turned 300 x 400 page shows 400 wide; the text page kept its text after the move.
                Assert.Equal(new[] { 400f, 612f }, Widths(saved));
                Assert.Equal(PageRotate.Rotate90, saved.Pages[0].Rotation);
                Assert.Equal("Hello PDFium engine", saved.Pages[1].Text.GetText().Trim());
            }

            // Undoing from the last step back restores the two original pages and the second
            // page's Normal rotation.
            foreach (var transaction in transactions.Reverse())
            {
                transaction.Undo(doc);
            }
            using (var undone = SaveAndReload(doc))
            {
                Assert.Equal(new[] { 612f, 300f }, Widths(undone));
                Assert.Equal(PageRotate.Normal, undone.Pages[1].Rotation);
                Assert.Equal("Hello PDFium engine", undone.Pages[0].Text.GetText().Trim());
            }

            // A page deleted and put back by undo keeps its content.
            var delete = new DeletePagesTransaction(new[] { 0 });
            // Deleting index 0 of the two pages leaves one, and Undo puts the same page back at
            // index 0.
            delete.Do(doc);
            Assert.Single(doc.Pages);
            delete.Undo(doc);
            Assert.Equal("Hello PDFium engine", doc.Pages[0].Text.GetText().Trim());
            delete.Dispose();
        }

        [Fact]
        public void AnnotationAndTextEditsReachTheFile()
        {
            using var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf")));
            var page = doc.Pages[0];
            // FindNext has to succeed before CharIndex and CharsCount describe the match for
            // "PDFium".
            using (var find = page.Text.Find("PDFium", FindFlags.None, 0))
            {
                Assert.True(find.FindNext());
                // The highlight covers the first rectangle of the matched characters.
                var rect = page.Text.GetTextInfo(find.CharIndex, find.CharsCount).Rects[0];
                // The transaction holds the page index and a function that adds the annotation, so
                // Do can add it again after Undo.
                var highlight = new AddAnnotationTransaction(0, p => p.Annots.Add(AnnotationTypes.Highlight, rect, new FS_COLOR(255, 255, 0)));
                highlight.Do(doc);
                // Undo takes the annotation away again; doing it once more leaves one.
                highlight.Undo(doc);
                Assert.Equal(0, page.Annots.Count);
                highlight.Do(doc);
                // Replacing the matched characters in place turns "Hello PDFium engine" into
                // "Hello edited engine".
                Assert.True(page.ReplaceText(find.CharIndex, find.CharsCount, "edited"));
            }
            // A range past the page's text is refused.
            Assert.False(page.ReplaceText(0, 500, "x"));
            // The text is placed at x 72, y 600, in size 12 and black.
            page.AddText("Added line", 72, 600, 12, new FS_COLOR(0, 0, 0));

            using var saved = SaveAndReload(doc);
            Assert.Equal(AnnotationTypes.Highlight, saved.Pages[0].Annots.Single().Subtype);
            string text = saved.Pages[0].Text.GetText();
            Assert.Contains("Hello edited engine", text);
            Assert.Contains("Added line", text);
        }

        [Fact]
        public void NewTextIsWrittenInTheChosenInstalledFont()
        {
            // The lookup reads the machine's fonts (DejaVu, and the CJK font that .ci/run installs).
            string folder = InstalledFonts.Folder;
            // For this check fonts are looked up in this folder, and finally restores the old
            // folder so other code keeps its setting.
            InstalledFonts.Folder = "/usr/share/fonts";
            string path = TestPdf.TempPath(".pdf");
            try
            {
                using var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf")));
                var black = new FS_COLOR(0, 0, 0);
                doc.Pages[1].AddText("Bold DejaVu", 20, 300, 12, black, "DejaVu Sans", bold: true);
                doc.Pages[1].AddText("中文", 20, 250, 12, black, "WenQuanYi Zen Hei");
                // An unknown family falls back to the standard Helvetica font.
                doc.Pages[1].AddText("Standard", 20, 200, 12, black, "No Such Family");
                doc.Save(path, SaveFlags.NoIncremental);
            }
            finally
            {
                InstalledFonts.Folder = folder;
            }
            using var pig = UglyToad.PdfPig.PdfDocument.Open(path);
            // Each word is mapped to the font of its first letter. PdfPig pages are 1-based, so
            // page 2 is the engine's page 1.
            var words = pig.GetPage(2).GetWords().ToDictionary(w => w.Text, w => w.Letters[0].FontName);
            Assert.Contains("DejaVuSans-Bold", words["Bold"]);
            Assert.Contains("WenQuanYi", words["中文"]);
            Assert.Equal("Helvetica", words["Standard"]);
        }

        [Fact]
        public void ReplacementSpansTwoTextObjects()
        {
            using var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf")));
            var page = doc.Pages[1];
            // Two text objects share a baseline, and the second starts at x 51 so together they
            // read "Hello World".
            page.AddText("Hello ", 20, 300, 12, new FS_COLOR(0, 0, 0));
            page.AddText("World", 51, 300, 12, new FS_COLOR(0, 0, 0));
            // The search text "lo Wo" runs across both objects.
            using (var find = page.Text.Find("lo Wo", FindFlags.None, 0))
            {
                Assert.True(find.FindNext());
                Assert.True(page.ReplaceText(find.CharIndex, find.CharsCount, "LO-WO"));
            }
            string path = TestPdf.TempPath(".pdf");
            doc.Save(path, SaveFlags.NoIncremental);
            using var pig = UglyToad.PdfPig.PdfDocument.Open(path);
            // The first object holds the replacement, the second kept what was not selected (letters in content order).
            Assert.Equal("HelLO-WOrld", pig.GetPage(2).Text);
        }

        [Fact]
        public void ImagePageIsOnlyAPageOfImages()
        {
            // The print code prints such pages as images (XPDFPrintDocument.IsImagePage).
            using var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf")));
            // A new 200 x 100 page at index 2 has no objects yet, so it is not an image page.
            var scan = doc.Pages.Insert(2, 200, 100);
            Assert.False(scan.IsImagePage());
            using (var image = new System.Drawing.Bitmap(20, 10))
            {
                // The bitmap is drawn over the whole page, which leaves the page holding just one
                // image.
                scan.AddImage(image, new FS_RECTF(0, 100, 200, 0));
            }
            Assert.True(scan.IsImagePage());
            // The original text page is not an image page.
            Assert.False(doc.Pages[0].IsImagePage());
        }
    }
}
