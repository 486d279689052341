/*
 * Exercises the PDF engine on the two-page file that TestPdf writes. It covers loading and page
 * sizes, rendering a page into a bitmap, text extraction and search, rotating and saving to disk
 * and to memory, and the exception types raised for a wrong password or a file that is not a PDF.
 * Each test writes its own temp file, so the tests share no state. Every expected number comes
 * from the objects TestPdf writes: pages of 612 x 792 and 300 x 400 points, text placed at 72,
 * 700, and the square.
 */
using System;
using System.Drawing;
using System.IO;
using PDFConverter.Extension;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Net.Exceptions;
using Xunit;

namespace PDFConverter.Tests
{
    // The project's PDF engine (PDFConverter.Pdf.Net over PDFium), used as the editor and print code use it.
    public class PdfEngineTests
    {
        [Fact]
        public void OpensAndRendersAPage()
        {
            // Write returns the path it was given, so the file exists before Load opens it, and
            // TempPath gives each test a fresh random name.
            using var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf")));
            Assert.Equal(2, doc.Pages.Count);
            // The third argument rounds both floats to one decimal place before comparing them.
            Assert.Equal(612f, doc.Pages[0].Width, 1);
            Assert.Equal(792f, doc.Pages[0].Height, 1);
            // Page 2's width of 300 comes from its MediaBox; its height is not checked here.
            Assert.Equal(300f, doc.Pages[1].Width, 1);

            // As PdfPageEx.GetThumbnailBitmapSource does it, at 1 pixel a point; the square is at 100..200 points
            // from the bottom left, so pixel (150, 792 - 150) is black and (20, 20) is the white fill.
            using var page = doc.Pages[0];
            using var bitmap = new PdfBitmap(612, 792, BitmapFormats.FXDIB_Argb);
            // The page content draws no background, so the white checked at (20, 20) comes from
            // this fill.
            bitmap.FillRect(0, 0, 612, 792, new FS_COLOR(255, 255, 255));
            page.Render(bitmap, 0, 0, 612, 792, PageRotate.Normal, RenderFlags.FPDF_ANNOT | RenderFlags.FPDF_THUMBNAIL);
            // Comparing through ToArgb includes alpha, so a pixel left transparent would not pass
            // as black.
            Assert.Equal(Color.FromArgb(255, 0, 0, 0).ToArgb(), bitmap.Image.GetPixel(150, 642).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bitmap.Image.GetPixel(20, 20).ToArgb());
            // A disposed page opens again on its next use.
            Assert.Equal(612f, doc.Pages[0].Width, 1);
        }

        [Fact]
        public void ExtractsAndFindsText()
        {
            using var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf")));
            PdfText text = doc.Pages[0].Text;
            // Trim keeps the check independent of any whitespace the extraction puts around the
            // single text run.
            Assert.Equal("Hello PDFium engine", text.GetText().Trim());

            using PdfFind find = text.Find("pdfium", FindFlags.None, 0);
            // This checks that a native search handle was opened before any FindNext call.
            Assert.NotEqual(IntPtr.Zero, new PdfFindProxy(find).SearchHandle);
            Assert.True(find.FindNext());
            // FindFlags.None ignores case, so "pdfium" matches "PDFium" at index 6, after the five
            // letters of "Hello" and a space.
            Assert.Equal(6, find.CharIndex);
            PdfTextInfo info = text.GetTextInfo(find.CharIndex, find.CharsCount);
            var cache = new PdfTextInfoCache(info.Text, info.Rects);
            Assert.Equal("PDFium", cache.Text);
            Assert.NotEmpty(cache.Rects);
            // The text's baseline is at y 700 from the Td operator, so the match's first
            // rectangle, in page points measured from the bottom, is expected to sit within 10
            // points of it.
            Assert.InRange(cache.Rects[0].bottom, 690f, 710f);
            // The word occurs once, so a second FindNext finds nothing.
            Assert.False(find.FindNext());
            using PdfFind caseFind = text.Find("pdfium", FindFlags.MatchCase, 0);
            // With MatchCase the lowercase search no longer matches the capitalised text.
            Assert.False(caseFind.FindNext());
        }

        [Fact]
        public void RotatesAPageAndSaves()
        {
            // Saving to a separate path means the reload sees only what Save wrote.
            string saved = TestPdf.TempPath(".pdf");
            using (var doc = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf"))))
            {
                // As the editor saves: Creator and Producer set, the current page released first.
                doc.Pages[0].Rotation = PageRotate.Rotate90;
                doc.Creator = "PDFConverter";
                doc.Producer = "PDFConverter";
                doc.Pages.CurrentPage.Dispose();
                // The test only checks that the rotation and metadata survive this save; it
                // asserts nothing about what each combined flag does.
                doc.Save(saved, SaveFlags.NO_INCREMENTAL | SaveFlags.INCREMENTAL | SaveFlags.REMOVE_SECURITY);
            }
            // FileShare.Delete lets the file be deleted while this stream is still open.
            using (var doc = PdfDocument.Load(new FileStream(saved, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete), new PdfForms(), null, false))
            {
                Assert.Equal(PageRotate.Rotate90, doc.Pages[0].Rotation);
                // After a 90 degree turn the reported width is 792, the page's unrotated height,
                // so Width follows the rotation.
                Assert.Equal(792f, doc.Pages[0].Width, 1);
                Assert.Equal("PDFConverter", doc.Creator);
                Assert.Equal("PDFConverter", doc.Producer);

                // FullScreenReadingWindow's copy: saved into memory and loaded from the stream's end position.
                var ms = new MemoryStream();
                doc.Save(ms, SaveFlags.Remove | SaveFlags.Incremental | SaveFlags.NoIncremental, 0);
                using var copy = PdfDocument.Load(ms, new PdfForms());
                // The in-memory copy keeps both pages and the rotation.
                Assert.Equal(2, copy.Pages.Count);
                Assert.Equal(PageRotate.Rotate90, copy.Pages[0].Rotation);
            }
        }

        [Fact]
        public void WrongPasswordAndBrokenFileFailAsCallersExpect()
        {
            string plain = TestPdf.Write(TestPdf.TempPath(".pdf"));
            string locked = TestPdf.TempPath(".pdf");
            // PdfSharp, a separate library, makes the locked copy, so the password does not come
            // from the engine under test; Modify mode is needed to change the security settings
            // and save.
            using (var sharp = PdfSharp.Pdf.IO.PdfReader.Open(plain, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify))
            {
                sharp.SecuritySettings.UserPassword = "secret";
                sharp.Save(locked);
            }

            // The editor's TryOpenPdfFile asks for a password on InvalidPasswordException only.
            Assert.Throws<InvalidPasswordException>(() => PdfDocument.Load(new FileStream(locked, FileMode.Open), new PdfForms(), "wrong", false));
            // Loading without any password also raises InvalidPasswordException rather than a
            // general error.
            Assert.Throws<InvalidPasswordException>(() => PdfDocument.Load(locked));
            using (var doc = PdfDocument.Load(new FileStream(locked, FileMode.Open), new PdfForms(), "secret", false))
            {
                Assert.Equal(2, doc.Pages.Count);
            }

            string broken = TestPdf.TempPath(".pdf");
            File.WriteAllText(broken, "this is not a PDF");
            // Assert.Throws requires the exact type, so a file that is not a PDF must raise
            // PdfiumException itself.
            var error = Assert.Throws<PdfiumException>(() => PdfDocument.Load(broken));
            Assert.IsNotType<InvalidPasswordException>(error);
        }
    }
}
