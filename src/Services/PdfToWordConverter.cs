/*
 * Builds a .docx from the text PdfPig extracts from each PDF page, without layout, images or
 * fonts. Every non-empty text line becomes its own paragraph with one run. A paragraph holding a
 * page break separates consecutive pages, so the Word page count follows the PDF's. The document
 * is created at OutputPath before any page is read, which is why cancellation deletes that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using PDFConverter.Models;
using UglyToad.PdfPig;
using Path = System.IO.Path;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;

namespace PDFConverter.Services
{
    public class PdfToWordConverter : IPdfConverter
    {
        public string[] SupportedInputExtensions => new[] { ".pdf" };
        public string OutputExtension => ".docx";
        public ConversionType ConversionType => ConversionType.PdfToWord;

        public async Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null,
            CancellationToken cancellationToken = default)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using var pdfDocument = UglyToad.PdfPig.PdfDocument.Open(task.SourcePath);
                    var totalPages = pdfDocument.NumberOfPages;

                    // This call creates the output file immediately, so it exists before any page
                    // has been read.
                    using var wordDocument = WordprocessingDocument.Create(task.OutputPath,
                        WordprocessingDocumentType.Document);
                    var mainPart = wordDocument.AddMainDocumentPart();
                    mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();

                    var body = mainPart.Document.AppendChild(new Body());

                    for (int i = 1; i <= totalPages; i++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var page = pdfDocument.GetPage(i);
                        var pageText = page.Text;

                        // Empty lines are removed; lines that hold only whitespace survive and
                        // become empty paragraphs after Trim.
                        var paragraphs = pageText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (var para in paragraphs)
                        {
                            var paragraph = body.AppendChild(new Paragraph());
                            var run = paragraph.AppendChild(new Run());
                            // Trim also removes a trailing '\r' left over from splitting on '\n'
                            // alone.
                            run.AppendChild(new Text(para.Trim()));
                        }

                        // There is no break after the last page, so a three-page PDF gets two
                        // breaks and no empty trailing page.
                        if (i < totalPages)
                        {
                            var pageBreakPara = body.AppendChild(new Paragraph());
                            var pageBreakRun = pageBreakPara.AppendChild(new Run());
                            pageBreakRun.AppendChild(new Break { Type = BreakValues.Page });
                        }

                        // Pages are one-based, so four pages report 25, 50, 75, then 100.
                        progress?.Report((int)((double)i / totalPages * 100));
                    }

                    // Saves the main document part. The package is flushed to disk when
                    // wordDocument is disposed.
                    mainPart.Document.Save();
                    return true;
                }
                catch (OperationCanceledException)
                {
                    // Removes the partly written .docx and then rethrows, so the caller sees the
                    // cancellation.
                    if (File.Exists(task.OutputPath)) File.Delete(task.OutputPath);
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as an unreadable PDF, becomes the task's message and
                    // a false result.
                    task.ErrorMessage = ex.Message;
                    return false;
                }
            }, cancellationToken);
        }
    }
}
