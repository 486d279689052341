/*
 * Exercises the PDF helpers on files built in a temp folder: splitting and extracting pages,
 * merging lists and n-up sheets, detecting and removing passwords, rotating, watermarking,
 * converting images to PDF and back, and compressing. MakePdf writes A4 documents with iTextSharp
 * in which page i holds the text "Page i". PageTexts reads each page's text back with PdfPig, so
 * most checks compare page texts rather than bytes. xUnit makes a new instance for each test, so
 * each test gets its own folder, created in the constructor and deleted with its contents in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using Xunit;

namespace PDFConverter.Tests
{
    // The PDF actions through the helpers the workers in src/API call, on PDFs made here.
    public class PdfActionTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps separate instances from sharing files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pdfactions-" + Guid.NewGuid().ToString("N"));

        public PdfActionTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        // A portrait A4 PDF whose page i reads "Page i".
        private string MakePdf(string name, int pages, string userPassword = null, string ownerPassword = null)
        {
            var path = Path.Combine(dir, name);
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var document = new Document(PageSize.A4);
                var writer = PdfWriter.GetInstance(document, stream);
                // Encryption is set only when an owner password is given. A null user password
                // then gives a file that opens freely but is owner-protected.
                if (ownerPassword != null)
                    writer.SetEncryption(true, userPassword, ownerPassword, 2068);
                document.Open();
                for (int i = 1; i <= pages; i++)
                {
                    // The document starts on its first page, so a new page is begun only from the
                    // second page on.
                    if (i > 1) document.NewPage();
                    document.Add(new Paragraph("Page " + i));
                }
                document.Close();
            }
            return path;
        }

        private static string[] PageTexts(string path, string password = null)
        {
            // A null password opens unencrypted files, while a file locked with a user password
            // needs that password here.
            var options = new UglyToad.PdfPig.ParsingOptions { Password = password };
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(path, options))
                return doc.GetPages().Select(p => p.Text).ToArray();
        }

        private string Out(string name) => Path.Combine(dir, name);

        [Fact]
        public async Task SplitWritesEachPartWithItsPages()
        {
            var src = MakePdf("doc.pdf", 5);
            var parts = Directory.CreateDirectory(Out("parts")).FullName;

            // One file per page is written, named after the source and the page, so 5 pages give 5
            // files.
            Assert.True(await PDFSpitHelp.SplitPDFByPage(src, parts));
            Assert.Equal(new[] { "Page 4" }, PageTexts(Path.Combine(parts, "doc_4.pdf")));
            // The files are counted before the next split adds its range files to the same folder.
            Assert.Equal(5, Directory.GetFiles(parts).Length);

            // Splitting 5 pages per 2 gives doc_1-2, doc_3-4 and doc_5-5, so the last part holds
            // the one page left. A count of 0 is refused.
            Assert.True(await PDFSpitHelp.SplitPDFOneCopyPerNPages(src, parts, 2));
            Assert.Equal(new[] { "Page 3", "Page 4" }, PageTexts(Path.Combine(parts, "doc_3-4.pdf")));
            Assert.Equal(new[] { "Page 5" }, PageTexts(Path.Combine(parts, "doc_5-5.pdf")));
            Assert.False(await PDFSpitHelp.SplitPDFOneCopyPerNPages(src, parts, 0));

            // The range is 1-based and inclusive, so 2 to 3 gives two pages.
            Assert.True(PdfExtractorUtility.ExtractPages(src, Out("doc_2-3.pdf"), 2, 3));
            Assert.Equal(new[] { "Page 2", "Page 3" }, PageTexts(Out("doc_2-3.pdf")));
            // A bad range writes nothing.
            Assert.False(PdfExtractorUtility.ExtractPages(src, Out("bad.pdf"), 0, 2));
            Assert.False(PdfExtractorUtility.ExtractPages(src, Out("bad.pdf"), 4, 3));
            Assert.False(File.Exists(Out("bad.pdf")));

            // The export keeps the list's order, 5 then 1, and skips 9 because it is past the 5
            // pages.
            Assert.True(PdfExtractorUtility.ExportPages(src, Out("export.pdf"), new List<int> { 5, 1, 9 }, ConvertType.PDFExportPage, null));
            Assert.Equal(new[] { "Page 5", "Page 1" }, PageTexts(Out("export.pdf")));
            // A missing source throws an IOException rather than returning false.
            Assert.ThrowsAny<IOException>(() => PdfExtractorUtility.ExtractPages(Out("missing.pdf"), Out("x.pdf"), 1, 1));
        }

        [Fact]
        public async Task MergeKeepsListOrderAndPutsNPagesOnASheet()
        {
            var a = MakePdf("a.pdf", 3);
            var b = MakePdf("b.pdf", 2);
            // Files merge in list order. A null page list takes every page, and a page list takes
            // its pages in its own order. So b's two pages come first, then a's page 3 and page 1.
            var files = new List<KeyValuePair<string, List<int>>>
            {
                new KeyValuePair<string, List<int>>(b, null),
                new KeyValuePair<string, List<int>>(a, new List<int> { 3, 1 }),
            };
            // Success comes back as true with an empty message.
            Assert.Equal((true, ""), PDFMergeHelp.MergeFiles(files, Out("merged.pdf"), PDFSizeEnum.Original));
            Assert.Equal(new[] { "Page 1", "Page 2", "Page 3", "Page 1" }, PageTexts(Out("merged.pdf")));
            // A missing input fails and leaves no output file behind.
            var failed = PDFMergeHelp.MergeFiles(new[] { new KeyValuePair<string, List<int>>(Out("missing.pdf"), null) }, Out("m2.pdf"), PDFSizeEnum.A4);
            Assert.False(failed.Item1);
            Assert.False(File.Exists(Out("m2.pdf")));

            // 5 selected pages, 2 per sheet: 3 landscape sheets, pages in order.
            var five = MakePdf("five.pdf", 6);
            // Page 6 is not in the selection, so it is left off every sheet.
            var select = new SelectPageModel { PdfPageSelectIndex = new List<int> { 1, 2, 3, 4, 5 } };
            Assert.True(await PDFMergeHelp.MergePDFMultiplePagesToSingle(five, Out("2up.pdf"), 2, select));
            var texts = PageTexts(Out("2up.pdf"));
            Assert.Equal(3, texts.Length);
            Assert.Contains("Page 3", texts[1]);
            Assert.Contains("Page 4", texts[1]);
            var reader = new PdfReader(Out("2up.pdf"));
            Assert.True(reader.GetPageSize(1).Width > reader.GetPageSize(1).Height);
            reader.Close();
        }

        [Fact]
        public async Task PasswordsAreDetectedAndRemoved()
        {
            var plain = MakePdf("plain.pdf", 1);
            // When the user and owner passwords are the same, detection reports User, since the
            // file can't be opened without one.
            var locked = MakePdf("locked.pdf", 2, "secret", "secret");
            // With an owner password only, the file opens without one and detection reports Owner.
            var ownerOnly = MakePdf("owner.pdf", 2, null, "edit");
            var both = MakePdf("both.pdf", 1, "open", "edit");

            Assert.Equal(PasswordProtectType.None, await PDFPasswordHelp.IsPasswordProtected(plain));
            Assert.Equal(PasswordProtectType.User, await PDFPasswordHelp.IsPasswordProtected(locked));
            Assert.Equal(PasswordProtectType.Owner, await PDFPasswordHelp.IsPasswordProtected(ownerOnly));

            // A wrong user password returns the text "Bad user password" and writes no file.
            Assert.Equal("Bad user password", PDFPasswordHelp.Decode(locked, Out("wrong.pdf"), "nope"));
            Assert.False(File.Exists(Out("wrong.pdf")));
            // When the two passwords differ, the user password alone does not unlock the file, and
            // the message mentions the owner password.
            Assert.Contains("owner password", PDFPasswordHelp.Decode(both, Out("open.pdf"), "open"));
            // An empty string means success, and the output then opens without a password and
            // keeps both pages.
            Assert.Equal("", PDFPasswordHelp.Decode(locked, Out("locked_已解除密码.pdf"), "secret"));
            Assert.Equal(PasswordProtectType.None, await PDFPasswordHelp.IsPasswordProtected(Out("locked_已解除密码.pdf")));
            Assert.Equal(new[] { "Page 1", "Page 2" }, PageTexts(Out("locked_已解除密码.pdf")));

            // An owner-only file is copied into an unprotected one, but a file that needs a user
            // password to open makes the copy fail.
            Assert.True(await PDFPasswordHelp.CopyPDFContent(ownerOnly, Out("copy.pdf")));
            Assert.Equal(PasswordProtectType.None, await PDFPasswordHelp.IsPasswordProtected(Out("copy.pdf")));
            Assert.False(await PDFPasswordHelp.CopyPDFContent(locked, Out("copy2.pdf")));
        }

        [Fact]
        public async Task RotationAddsEachPagesAngle()
        {
            var src = MakePdf("rot.pdf", 3);
            // There is one angle per page in page order, and -90 is stored as 270.
            Assert.True(await PDFRotationHelp.PdfRotation(src, Out("rotated.pdf"), new List<int> { 90, 0, -90 }));
            var reader = new PdfReader(Out("rotated.pdf"));
            Assert.Equal(new[] { 90, 0, 270 }, Enumerable.Range(1, 3).Select(reader.GetPageRotation).ToArray());
            reader.Close();
            // A null angle list returns false.
            Assert.False(await PDFRotationHelp.PdfRotation(src, Out("none.pdf"), null));
        }

        [Fact]
        public void WatermarkIsDrawnOnEveryPageIntoANewFile()
        {
            var src = MakePdf("mark.pdf", 2);
            // With no text given, the mark reads "PDFConverter". The output lands in dir as "mark
            // (1).pdf", and a second run takes the next number, "mark (2).pdf".
            var first = LimitToastHelp.PDFAddWaterText(new PDFWaterToolModel { Opacity = 0.3f }, src, dir);
            Assert.Equal(Out("mark (1).pdf"), first);
            Assert.All(PageTexts(first), t => Assert.Contains("PDFConverter", t));
            var second = LimitToastHelp.PDFAddWaterText(new PDFWaterToolModel { WaterText = "CONFIDENTIAL" }, src, dir);
            Assert.Equal(Out("mark (2).pdf"), second);
            Assert.Contains("CONFIDENTIAL", PageTexts(second)[1]);
        }

        [Fact]
        public async Task ImagesGoIntoAPdfAndComeBackOut()
        {
            var wide = Out("wide.png");
            var tall = Out("tall.jpg");
            // A 200 x 100 PNG and a 60 x 120 JPEG give one wide and one tall image.
            using (var img = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgb24>(200, 100, SixLabors.ImageSharp.Color.Red))
                SixLabors.ImageSharp.ImageExtensions.SaveAsPng(img, wide);
            using (var img = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgb24>(60, 120, SixLabors.ImageSharp.Color.Blue))
                SixLabors.ImageSharp.ImageExtensions.SaveAsJpeg(img, tall);

            // The values are rotations in degrees for each image: the wide one is turned 90
            // degrees, the tall one not at all.
            var images = new Dictionary<string, int> { { wide, 90 }, { tall, 0 } };
            // Original size gives each page its image's size, so the turned 200 x 100 image
            // becomes a 100 x 200 page.
            var result = await ImageHelp.PictureToPDF(images, Out("images.pdf"), PDFDirectionEnum.Portrait, PDFSizeEnum.Original, PDFMarginsEnum.None);
            Assert.True(result.Item1, result.Item2);
            var reader = new PdfReader(Out("images.pdf"));
            Assert.Equal(2, reader.NumberOfPages);
            Assert.Equal(100f, reader.GetPageSize(1).Width);   // the wide image turned upright
            Assert.Equal(200f, reader.GetPageSize(1).Height);
            reader.Close();

            // In A4 landscape the page width equals A4's height, checked here on the tall image's
            // page.
            var a4 = await ImageHelp.PictureToPDF(images, Out("a4.pdf"), PDFDirectionEnum.Landscape, PDFSizeEnum.A4, PDFMarginsEnum.Normal);
            Assert.True(a4.Item1);
            reader = new PdfReader(Out("a4.pdf"));
            Assert.Equal(PageSize.A4.Height, reader.GetPageSize(2).Width);
            reader.Close();

            // A missing image fails the whole conversion.
            var missing = await ImageHelp.PictureToPDF(new Dictionary<string, int> { { Out("none.png"), 0 } }, Out("bad.pdf"), PDFDirectionEnum.Portrait, PDFSizeEnum.A4, PDFMarginsEnum.None);
            Assert.False(missing.Item1);

            var extracted = Directory.CreateDirectory(Out("extracted")).FullName;
            // Each page of images.pdf holds one image, so 2 files come out, named after the
            // source, the page and the image's number there.
            Assert.Equal(2, await PDFGeneralHelp.PDFExtractImages(Out("images.pdf"), extracted, "jpg"));
            Assert.Equal(new[] { "images_1_1.jpg", "images_2_1.jpg" }, Directory.GetFiles(extracted).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            // A text-only PDF has no images, so the count is 0.
            Assert.Equal(0, await PDFGeneralHelp.PDFExtractImages(MakePdf("text.pdf", 1), Out("none"), "png"));

            // PDF to images: the selected pages only, rendered at twice the page size.
            var pages = Directory.CreateDirectory(Out("pages")).FullName;
            // Only page 2 is rendered, so the count is 1. That page is the 60 x 120 image, so
            // twice its size is 120 x 240.
            Assert.Equal(1, await ImageHelp.PDFToImages(Out("images.pdf"), pages, "images", new List<int> { 2 }, "png"));
            using (var page = SixLabors.ImageSharp.Image.Load(Path.Combine(pages, "images_2.png")))
                Assert.Equal(new[] { 120, 240 }, new[] { page.Width, page.Height });
        }

        [Fact]
        public async Task CompressKeepsThePages()
        {
            var src = MakePdf("big.pdf", 3);
            // Only the page texts are checked, not that the output is smaller.
            await PDFGeneralHelp.CompressPDF(src, Out("small.pdf"));
            Assert.Equal(new[] { "Page 1", "Page 2", "Page 3" }, PageTexts(Out("small.pdf")));
        }
    }
}
