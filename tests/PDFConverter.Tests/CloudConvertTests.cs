/*
 * Drives PDFConvertAPI end to end: each test writes a source file into its own temp folder, and
 * Run builds a PDFConvertArg and waits for the completed or failed event. The constructor starts
 * ConversionServer on a free port and points WebRequest.DefaultWebProxy at it, so the API's HTTP
 * requests reach that local server. Dispose puts the earlier proxy back, stops the server and
 * deletes the folder. The proxy is process-wide, so restoring it matters to whatever runs next.
 * The success tests read the output back with PdfPig or Open XML and look for the source text, and
 * the failure test checks the reason strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConversionService;
using DocumentFormat.OpenXml.Packaging;
using PDFConverter.API;
using PDFConverter.Enums;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace PDFConverter.Tests
{
    // PDFConvertAPI as ConvertTaskModel.Execute runs it, against the conversion service stand-in, which serves the
    // upload, conversion and download hosts through the HTTP proxy setting.
    public class CloudConvertTests : IDisposable
    {
        /// <summary>
        /// These are passed as ConvertURL; with the proxy set, the requests for these addresses go
        /// to the local server rather than to the named hosts.
        /// </summary>
        private const string Doc2Pdf = "http://doc2pdf.market.alicloudapi.com/v1/convert";
        private const string Pdf2Doc = "http://pdf2doc.market.alicloudapi.com/v1/convert";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server, proxy swap
        /// and temp folder.
        /// </summary>
        private readonly ConversionServer _server = new ConversionServer();
        /// <summary>
        /// This is captured before the constructor replaces the default proxy, so Dispose can
        /// restore it.
        /// </summary>
        private readonly IWebProxy _proxy = WebRequest.DefaultWebProxy;
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public CloudConvertTests()
        {
            // Port 0 lets the server take any free port, which is read back through _server.Port
            // for the proxy address.
            _server.Start(0);
            // The upload goes through the main view model's Qiniu manager, as in the program once its
            // main window has created the locator.
            if (PDFConverter.ViewModels.ViewModelLocator.Instance == null)
            {
                // The check above means at most one locator is made per process; the new object
                // itself is not kept here.
                new PDFConverter.ViewModels.ViewModelLocator();
            }
            // From here on, every WebRequest that has no proxy of its own goes to the server on
            // loopback.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + _server.Port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _proxy;
            _server.Dispose();
            // The recursive delete also removes the converted outputs written into _dir.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void WordFileBecomesPdfWithItsText()
        {
            string docx = Path.Combine(_dir, "report.docx");
            // A minimal docx with a single run of text, so the same sentence can be searched for
            // in the PDF.
            using (var doc = WordprocessingDocument.Create(docx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Quarterly report for the board")))));

            // The output is named after the source with the new extension and placed in SavePath,
            // so report.docx becomes report.pdf in _dir.
            var (failed, path) = Run(docx, ConvertType.Word2PDF, Doc2Pdf, "docx", "pdf");

            Assert.Null(failed);
            Assert.Equal(Path.Combine(_dir, "report.pdf"), path);
            // PdfPig returns words; joining them with spaces gives back the sentence as long as
            // the words come out in reading order.
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(path))
                Assert.Contains("Quarterly report for the board", string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text)));
        }

        [Fact]
        public void PdfBecomesWordWithItsText()
        {
            string pdf = TestPdf.Write(Path.Combine(_dir, "hello.pdf"));

            var (failed, path) = Run(pdf, ConvertType.PDF2Word, Pdf2Doc, "docx", "docx");

            Assert.Null(failed);
            using (var doc = WordprocessingDocument.Open(path, false))
                Assert.Contains("Hello PDFium engine", doc.MainDocumentPart.Document.Body.InnerText);
        }

        [Fact]
        public void FailedUploadAndFailedConversionEndInTheFailedEvent()
        {
            // The name says PDF but the content is text, so the conversion step fails rather than
            // the upload.
            string broken = Path.Combine(_dir, "broken.pdf");
            File.WriteAllText(broken, "not a PDF");
            var (failed, _) = Run(broken, ConvertType.PDF2Word, Pdf2Doc, "docx", "docx");
            // StartsWith rather than Equal, because the conversion failure reason may carry more
            // after the fixed prefix.
            Assert.StartsWith(PDFConvertAPI.ConvertFailedReason, failed);
            Assert.False(File.Exists(Path.Combine(_dir, "broken.docx")));

            // Nothing listens at the proxy: the upload host can't be reached.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            // Binding to port 0 and stopping at once yields a port with nothing listening, so
            // connections through that proxy are refused.
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            (failed, _) = Run(TestPdf.Write(Path.Combine(_dir, "hello.pdf")), ConvertType.PDF2Word, Pdf2Doc, "docx", "docx");
            // An unreachable upload host gives exactly UploadFailedReason, with nothing appended.
            Assert.Equal(PDFConvertAPI.UploadFailedReason, failed);
        }

        // The failure reason (null on success) and the target path the events report.
        private (string failed, string path) Run(string source, ConvertType type, string url, string argType, string extension)
        {
            var arg = new PDFConvertArg
            {
                TaskID = 7,
                FileFullPath = source,
                FileNameWithoutExtension = Path.GetFileNameWithoutExtension(source),
                SavePath = _dir,
                ConvertURL = url,
                Arg_Type = argType,
                OutPutExtension = extension,
                ConvertType = type,
            };
            var api = new PDFConvertAPI(arg);
            string failed = null, path = null;
            // The events may fire on another thread; Run blocks until the first of them sets this,
            // and the 60 s wait fails the test if neither fires.
            var done = new ManualResetEventSlim();
            api.OnConvertCompleted += (id, target) => { path = target; done.Set(); };
            api.OnConvertFailed += (id, reason) => { failed = reason; done.Set(); };
            api.Convert();
            Assert.True(done.Wait(60000));
            return (failed, path);
        }
    }
}
