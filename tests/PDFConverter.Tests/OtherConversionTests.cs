/*
 * Tests the other conversion executors the way the workspace does. Each test writes its inputs
 * into a private temp folder, lets OtherConversionFileService add them to a binding model as a
 * drop would, and passes the selected rows to ExecuteAsync. It then checks each row's state and
 * output path and reads the output back with PdfPig or System.Drawing. Run is the shared path:
 * only files the service accepted into model.Files and marked Selected reach the executor. The TXT
 * test needs a CJK font, which CjkFontFixture provides, and the OFD test builds its package in
 * code with WriteOfd. The last test covers failed rows and cancellation, using a synchronous
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;
using PDFConverter.Services.OtherView.Conversion;
using PDFConverter.Services.OtherView.FileManagement;
using Xunit;

namespace PDFConverter.Tests
{
    // The other conversions and TXT to PDF through their executors, as the workspace view models call them: files
    // dropped through the file service, the selected rows handed to ExecuteAsync. PDF to outlined-text PDF draws
    // through WPF (WpfDrawingPdfWriter) and has no test here.
    public class OtherConversionTests : IDisposable
    {
        /// <summary>
        /// The unique name keeps runs apart; xUnit builds one instance per test, and Dispose
        /// removes the folder with all its outputs.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "otherconv-" + Guid.NewGuid().ToString("N"));

        public OtherConversionTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        private string Write(string name, string text)
        {
            var path = Path.Combine(dir, name);
            // UTF-8 without a byte-order mark, so the file starts with the text itself.
            File.WriteAllText(path, text, new UTF8Encoding(false));
            return path;
        }

        private static Task<OtherConversionBatchResult> Run<T>(IOtherConversionExecutor<T> executor, T model,
            IEnumerable<string> dropped, IProgress<OtherConversionProgress> progress = null, CancellationToken token = default)
            where T : OtherConversionBindingModelBase
        {
            // The service filters what it lists, so a dropped file of another type never reaches
            // the model, as the last test shows with a.docx.
            OtherConversionFileService<T>.Instance.AddDroppedFiles(model, dropped);
            // ToArray takes the selected rows once, before the executor starts.
            return executor.ExecuteAsync(model, model.Files.Where(f => f.Selected).ToArray(), progress, token);
        }

        [Fact]
        public async Task TxtBecomesPdfWithItsTextIncludingChinese()
        {
            var txt = Write("note.txt", "Hello TXT line\n中文测试一行\n");
            using (CjkFontFixture.Install())
            {
                // The output is written next to the source under the same base name, note.pdf.
                var batch = await Run(TxtToPdfConversionExecutor.Instance, new TxtToPdfBindingModel(""), new[] { txt });
                var result = Assert.Single(batch.FileResults);
                Assert.Equal(OtherConversionExecutionState.Succeeded, result.State);
                Assert.Equal(Path.Combine(dir, "note.pdf"), result.OutputPath);
                using (var pdf = UglyToad.PdfPig.PdfDocument.Open(result.OutputPath))
                {
                    // Spaces are removed because the page text may carry spaces between glyphs;
                    // the asserts compare the text without them.
                    var text = string.Concat(pdf.GetPages().Select(p => p.Text)).Replace(" ", "");
                    Assert.Contains("HelloTXTline", text);
                    Assert.Contains("中文测试一行", text);
                }
            }
        }

        [Fact]
        public async Task PdfBecomesImageOnlyPdfWithTheSamePages()
        {
            var src = TestPdf.Write(Path.Combine(dir, "doc.pdf"));
            var batch = await Run(PdfToImagePdfConversionExecutor.Instance, new PdfToImagePdfBindingModel(""), new[] { src });
            var result = Assert.Single(batch.FileResults);
            Assert.Equal(OtherConversionExecutionState.Succeeded, result.State);
            // Source and output share the .pdf extension in one folder, so the output takes a "
            // (1)" suffix instead of overwriting doc.pdf.
            Assert.Equal(Path.Combine(dir, "doc (1).pdf"), result.OutputPath);
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(result.OutputPath))
            {
                var pages = pdf.GetPages().ToArray();
                // The two pages of the test PDF round to 612 and 300 points wide; as image-only
                // output they have no letters and one image each.
                Assert.Equal(new[] { 612.0, 300.0 }, pages.Select(p => Math.Round(p.Width)));
                Assert.All(pages, p => Assert.Empty(p.Letters));
                Assert.All(pages, p => Assert.Single(p.GetImages()));
            }
        }

        [Fact]
        public async Task OfdBecomesOnePngPerPage()
        {
            var ofd = Path.Combine(dir, "invoice.ofd");
            WriteOfd(ofd);
            var batch = await Run(OfdToImageConversionExecutor.Instance, new OfdToImageBindingModel(""), new[] { ofd });
            var result = Assert.Single(batch.FileResults);
            Assert.Equal(OtherConversionExecutionState.Succeeded, result.State);
            // One PNG per page, named after the source with an underscore and the page number
            // counting from 1.
            Assert.Equal(new[] { "invoice_1.png", "invoice_2.png" }, result.OutputPaths.Select(Path.GetFileName));
            // 150 dpi: a 210 x 297 mm page, then 100 x 100 mm; the black square spans 10..60 mm of page 1.
            using (var page1 = new Bitmap(result.OutputPaths[0]))
            using (var page2 = new Bitmap(result.OutputPaths[1]))
            {
                // 210 mm / 25.4 × 150 = 1240.2, so 1240; 297 mm gives 1753.9 and 100 mm gives
                // 590.6, hence the ranges.
                Assert.Equal(1240, page1.Width);
                Assert.InRange(page1.Height, 1750, 1755);
                Assert.InRange(page2.Width, 589, 591);
                // The square spans 10 to 60 mm, which is about 59 to 354 px; 207 px (35 mm) is
                // near its centre, while 20 px (3.4 mm) lies in the white margin.
                Assert.True(page1.GetPixel(207, 207).GetBrightness() < 0.2f);
                Assert.True(page1.GetPixel(20, 20).GetBrightness() > 0.8f);
            }
        }

        [Fact]
        public async Task MissingUnsupportedAndCanceledFilesEndInTheirStates()
        {
            // A dropped file of another type is not listed; a listed file gone before the run, or a .pdf that is no
            // PDF, fails its row and the batch goes on.
            var good = TestPdf.Write(Path.Combine(dir, "good.pdf"));
            var notPdf = Write("fake.pdf", "plain text");
            var model = new PdfToImagePdfBindingModel("");
            // This row is added to the model directly and its file is never written, so it is
            // listed but missing when the run starts.
            model.Files.Add(new OtherConversionFileModel(Path.Combine(dir, "gone.pdf")));
            // a.docx is not listed, so the rows stay in the order gone, fake, good, and the
            // results line up with them.
            var batch = await Run(PdfToImagePdfConversionExecutor.Instance, model, new[] { Write("a.docx", "x"), notPdf, good });
            Assert.Equal(new[] { "gone.pdf", "fake.pdf", "good.pdf" }, model.Files.Select(f => f.FileName));
            Assert.Equal(new[] { OtherConversionExecutionState.Failed, OtherConversionExecutionState.Failed, OtherConversionExecutionState.Succeeded },
                batch.FileResults.Select(r => r.State).ToArray());
            Assert.All(batch.FileResults.Take(2), r => Assert.NotEmpty(r.ErrorMessage));
            // A failed row leaves no output file behind.
            Assert.False(File.Exists(Path.Combine(dir, "gone (1).pdf")) || File.Exists(Path.Combine(dir, "fake (1).pdf")));

            // Cancel while the first file starts: that row ends Canceled with no output, the rest get no result.
            var texts = new[] { Write("one.txt", "1"), Write("two.txt", "2") };
            using (var cts = new CancellationTokenSource())
            {
                // Progress<T> would post the report elsewhere; calling the handler directly
                // cancels the token before the executor goes on with the first file.
                var cancelOnStart = new SyncProgress(p => { if (p.State == OtherConversionExecutionState.Converting) cts.Cancel(); });
                batch = await Run(TxtToPdfConversionExecutor.Instance, new TxtToPdfBindingModel(""), texts, cancelOnStart, cts.Token);
            }
            Assert.True(batch.WasCanceled);
            // Only one result: the second file is never started once the token is canceled.
            var canceled = Assert.Single(batch.FileResults);
            Assert.Equal(OtherConversionExecutionState.Canceled, canceled.State);
            Assert.Equal(texts[0], canceled.SourcePath);
            Assert.False(File.Exists(Path.Combine(dir, "one.pdf")) || File.Exists(Path.Combine(dir, "two.pdf")));
        }

        private sealed class SyncProgress : IProgress<OtherConversionProgress>
        {
            private readonly Action<OtherConversionProgress> report;
            public SyncProgress(Action<OtherConversionProgress> report) => this.report = report;
            public void Report(OtherConversionProgress value) => report(value);
        }

        // A two-page OFD package: page 1 A4 with a filled black 50 mm square at 10 mm, page 2 a blank 100 mm square.
        private static void WriteOfd(string path)
        {
            // Every part uses this namespace, and the zip entry names must match the paths that
            // OFD.xml and Document.xml point at.
            const string ns = "xmlns:ofd=\"http://www.ofdspec.org/2016\"";
            var parts = new Dictionary<string, string>
            {
                ["OFD.xml"] = $"<ofd:OFD {ns} DocType=\"OFD\" Version=\"1.0\"><ofd:DocBody><ofd:DocRoot>Doc_0/Document.xml</ofd:DocRoot></ofd:DocBody></ofd:OFD>",
                ["Doc_0/Document.xml"] = $"<ofd:Document {ns}><ofd:CommonData><ofd:PageArea><ofd:PhysicalBox>0 0 210 297</ofd:PhysicalBox></ofd:PageArea></ofd:CommonData>"
                    + "<ofd:Pages><ofd:Page ID=\"1\" BaseLoc=\"Pages/Page_0/Content.xml\"/><ofd:Page ID=\"2\" BaseLoc=\"Pages/Page_1/Content.xml\"/></ofd:Pages></ofd:Document>",
                ["Doc_0/Pages/Page_0/Content.xml"] = $"<ofd:Page {ns}><ofd:Content><ofd:Layer ID=\"3\"><ofd:PathObject ID=\"4\" Boundary=\"10 10 50 50\" Fill=\"true\" Stroke=\"false\">"
                    + "<ofd:FillColor Value=\"0 0 0\"/><ofd:AbbreviatedData>M 0 0 L 50 0 L 50 50 L 0 50 C</ofd:AbbreviatedData></ofd:PathObject></ofd:Layer></ofd:Content></ofd:Page>",
                ["Doc_0/Pages/Page_1/Content.xml"] = $"<ofd:Page {ns}><ofd:Area><ofd:PhysicalBox>0 0 100 100</ofd:PhysicalBox></ofd:Area><ofd:Content/></ofd:Page>",
            };
            // Each part becomes one zip entry, and the writer's disposal closes the entry stream
            // before the next entry is created.
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var part in parts)
                    using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                        writer.Write(part.Value);
        }

        // The TXT executor embeds a Chinese font found under a Windows font file name in the fonts folder (Mono:
        // ~/.fonts). Where none is there, Debian's WenQuanYi Zen Hei (fonts-wqy-zenhei) is put there as simsun.ttc for
        // the test and taken away after, with the folder if the test made it.
        private sealed class CjkFontFixture : IDisposable
        {
            /// <summary>
            /// If any of these is already in the fonts folder, nothing is copied and Dispose does
            /// nothing.
            /// </summary>
            private static readonly string[] Names = { "msyh.ttc", "simsun.ttc", "simhei.ttf" };
            /// <summary>
            /// If this file isn't present, File.Copy throws and the test fails in Install.
            /// </summary>
            private const string Source = "/usr/share/fonts/truetype/wqy/wqy-zenhei.ttc";
            private string copied, madeDir;

            public static CjkFontFixture Install()
            {
                var fixture = new CjkFontFixture();
                // DoNotVerify returns the path even when the folder doesn't exist yet, so it can
                // be created below.
                var fonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts, Environment.SpecialFolderOption.DoNotVerify);
                if (Names.Any(n => File.Exists(Path.Combine(fonts, n))))
                    return fixture;
                if (!Directory.Exists(fonts))
                    Directory.CreateDirectory(fixture.madeDir = fonts);
                File.Copy(Source, fixture.copied = Path.Combine(fonts, "simsun.ttc"));
                return fixture;
            }

            public void Dispose()
            {
                // The file goes first, so that the non-recursive Directory.Delete finds the folder
                // empty.
                if (copied != null) File.Delete(copied);
                if (madeDir != null) Directory.Delete(madeDir);
            }
        }
    }
}
