/*
 * Converts a .docx file to a text-only PDF by reading each paragraph's plain text with Open XML
 * and drawing it with PDFsharp. The work runs on a thread-pool task. Lines are wrapped one
 * character at a time at a fixed font and margin, and pages are added as the vertical cursor
 * passes the bottom margin. Progress counts paragraphs, and the token is checked before each
 * paragraph. Failures are stored on the task as a message, while cancellation removes any output
 * file and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using PDFConverter.Models;
using FontStyle = PdfSharp.Drawing.XFontStyleEx;

namespace PDFConverter.Services
{
    public class WordToPdfConverter : IPdfConverter
    {
        public string[] SupportedInputExtensions => [".docx", ".doc"];
        public string OutputExtension => ".pdf";
        public ConversionType ConversionType => ConversionType.WordToPdf;

        public async Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null, CancellationToken cancellationToken = default)
        {
            // The token is also passed to Task.Run, so a token that is already cancelled stops the
            // work before it starts.
            return await Task.Run(() =>
            {
                try
                {
                    // Opened read-only. Open throws on a missing or non-Open XML file, which the
                    // general catch turns into ErrorMessage and false.
                    using var wordDoc = WordprocessingDocument.Open(task.SourcePath, false);
                    var body = wordDoc.MainDocumentPart?.Document?.Body;
                    
                    if (body == null)
                    {
                        task.ErrorMessage = "无法读取Word文档内容";
                        return false;
                    }

                    using var pdfDocument = new PdfSharp.Pdf.PdfDocument();
                    var font = new PdfSharp.Drawing.XFont("Microsoft YaHei", 11);
                    var boldFont = new PdfSharp.Drawing.XFont("Microsoft YaHei", 14, FontStyle.Bold);
                    // Only paragraphs directly under the body are read. Tables and their contents
                    // are not included, and formatting is lost because InnerText is used.
                    var paragraphs = body.Elements<Paragraph>().ToList();
                    var totalParagraphs = paragraphs.Count;
                    
                    PdfSharp.Pdf.PdfPage? currentPage = null;
                    PdfSharp.Drawing.XGraphics? gfx = null;
                    // y is the baseline in points from the top edge; 40 is the top margin.
                    double y = 40;
                    
                    for (int i = 0; i < paragraphs.Count; i++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        
                        var para = paragraphs[i];
                        var text = para.InnerText;
                        
                        // A blank paragraph draws nothing and only adds 9 points of gap. If no
                        // page exists yet, that gap is dropped when the first page resets y to 40.
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            y += 9;
                            continue;
                        }

                        // A page is created lazily on the first non-blank paragraph, and again
                        // once y passes 802, which is the 842-point height minus a 40-point bottom
                        // margin.
                        if (currentPage == null || y > 802)
                        {
                            currentPage = pdfDocument.AddPage();
                            currentPage.Width = PdfSharp.Drawing.XUnit.FromPoint(595);
                            currentPage.Height = PdfSharp.Drawing.XUnit.FromPoint(842);
                            // The previous page's graphics must be disposed before drawing moves
                            // to the new page.
                            gfx?.Dispose();
                            gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(currentPage);
                            y = 40;
                        }

                        var currentLine = "";
                        // 515 is the 595-point width minus 40-point margins on the left and right.
                        var maxWidth = 515;
                        
                        // Greedy wrap: each character is added and the line is measured again. If
                        // "abc" fits but "abcd" is wider than 515, "abc" is drawn and the next
                        // line starts with "d".
                        foreach (char c in text)
                        {
                            var testLine = currentLine + c;
                            var testSize = gfx.MeasureString(testLine, font);
                            
                            if (testSize.Width > maxWidth)
                            {
                                gfx.DrawString(currentLine, font, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XPoint(40, y));
                                // Each drawn line advances 18 points, and a page break can happen
                                // in the middle of a paragraph.
                                y += 18;
                                if (y > 802)
                                {
                                    currentPage = pdfDocument.AddPage();
                                    currentPage.Width = PdfSharp.Drawing.XUnit.FromPoint(595);
                                    currentPage.Height = PdfSharp.Drawing.XUnit.FromPoint(842);
                                    gfx.Dispose();
                                    gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(currentPage);
                                    y = 40;
                                }
                                currentLine = c.ToString();
                            }
                            else
                            {
                                currentLine = testLine;
                            }
                        }
                        
                        // Draws the remaining text that never overflowed, which includes any
                        // paragraph short enough to fit on one line.
                        if (!string.IsNullOrEmpty(currentLine))
                        {
                            gfx.DrawString(currentLine, font, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XPoint(40, y));
                            y += 18;
                        }
                        
                        y += 6;
                        
                        // Example: after paragraph 3 of 8, this reports (int)(3/8*100) = 37. An
                        // empty document skips the loop, so there is no division by zero.
                        var progressValue = (int)((double)(i + 1) / totalParagraphs * 100);
                        progress?.Report(progressValue);
                    }

                    // The last page's graphics are released before Save writes the file.
                    gfx?.Dispose();
                    pdfDocument.Save(task.OutputPath);
                    return true;
                }
                catch (OperationCanceledException)
                {
                    // Any file already at the output path is deleted before the cancellation is
                    // rethrown, so the caller sees the cancellation rather than false.
                    if (File.Exists(task.OutputPath))
                    {
                        File.Delete(task.OutputPath);
                    }
                    throw;
                }
                catch (Exception ex)
                {
                    // All other errors are stored on the task for display and reported as false.
                    task.ErrorMessage = ex.Message;
                    return false;
                }
            }, cancellationToken);
        }
    }
}
