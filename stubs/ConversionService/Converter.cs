// Part of the conversion service stand-in (see Program.cs): converts at text level. The text of
// the input (PDF through PdfPig; docx/xlsx/pptx through DocumentFormat.OpenXml; txt; html without
// its tags) is written as the output (PDF through PDFsharp; docx/xlsx/pptx; txt), page by page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using UglyToad.PdfPig;
using W = DocumentFormat.OpenXml.Wordprocessing;
using S = DocumentFormat.OpenXml.Spreadsheet;
using A = DocumentFormat.OpenXml.Drawing;

namespace ConversionService
{
    internal static class Converter
    {
        public static byte[] Convert(byte[] input, string inputExtension, string outputExtension)
        {
            List<List<string>> pages = Read(input, inputExtension);
            switch (outputExtension)
            {
                case "pdf": return WritePdf(pages);
                case "docx": return WriteDocx(pages);
                case "xlsx": return WriteXlsx(pages);
                case "pptx": return WritePptx(pages);
                case "txt": return Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, pages.SelectMany(p => p)));
                default: throw new NotSupportedException($"Cannot convert .{inputExtension} to .{outputExtension}.");
            }
        }

        /// <summary>
        /// The input's lines, page by page (sheet by sheet, slide by slide).
        /// </summary>
        private static List<List<string>> Read(byte[] input, string extension)
        {
            switch (extension)
            {
                case "pdf":
                    try
                    {
                        using (PdfDocument pdf = PdfDocument.Open(input))
                            return pdf.GetPages().Select(page => page.GetWords()
                                .GroupBy(w => Math.Round(w.BoundingBox.Bottom))
                                .OrderByDescending(g => g.Key)
                                .Select(g => string.Join(" ", g.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)))
                                .ToList()).ToList();
                    }
                    catch (Exception ex) when (!(ex is OutOfMemoryException))
                    {
                        throw new InvalidDataException("The PDF file cannot be read: " + ex.Message);
                    }
                case "doc":
                case "docx":
                    using (var doc = WordprocessingDocument.Open(new MemoryStream(input), false))
                        return new List<List<string>> { doc.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(p => p.InnerText).ToList() };
                case "xls":
                case "xlsx":
                    using (var book = SpreadsheetDocument.Open(new MemoryStream(input), false))
                    {
                        var shared = book.WorkbookPart.SharedStringTablePart?.SharedStringTable.Elements<S.SharedStringItem>().Select(i => i.InnerText).ToList();
                        return book.WorkbookPart.WorksheetParts.Select(sheet => sheet.Worksheet.Descendants<S.Row>()
                            .Select(row => string.Join("\t", row.Elements<S.Cell>().Select(c =>
                                c.DataType?.Value == S.CellValues.SharedString && shared != null ? shared[int.Parse(c.InnerText)] : c.InnerText)))
                            .ToList()).ToList();
                    }
                case "ppt":
                case "pptx":
                    using (var deck = PresentationDocument.Open(new MemoryStream(input), false))
                        return deck.PresentationPart.Presentation.SlideIdList.Elements<DocumentFormat.OpenXml.Presentation.SlideId>()
                            .Select(id => ((SlidePart)deck.PresentationPart.GetPartById(id.RelationshipId)).Slide.Descendants<A.Paragraph>().Select(p => p.InnerText).ToList())
                            .ToList();
                case "txt":
                    return new List<List<string>> { Lines(Encoding.UTF8.GetString(input)) };
                case "htm":
                case "html":
                    string html = Encoding.UTF8.GetString(input);
                    html = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    html = Regex.Replace(html, @"<(br|/p|/div|/h\d|/li|/tr|/title)[^>]*>", "\n", RegexOptions.IgnoreCase);
                    return new List<List<string>> { Lines(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""))).Where(l => l.Trim().Length > 0).Select(l => l.Trim()).ToList() };
                default:
                    throw new NotSupportedException($"Cannot read .{extension} files.");
            }
        }

        private static List<string> Lines(string text) => text.Replace("\r\n", "\n").Split('\n').ToList();

        private static byte[] WritePdf(List<List<string>> pages)
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new LocalFontResolver();
            var font = new XFont(LocalFontResolver.Family, 11);
            using (var pdf = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (List<string> lines in pages)
                {
                    var page = pdf.AddPage();
                    XGraphics graphics = XGraphics.FromPdfPage(page);
                    double y = 60;
                    foreach (string line in lines)
                    {
                        if (y > page.Height.Point - 60)
                        {
                            graphics.Dispose();
                            page = pdf.AddPage();
                            graphics = XGraphics.FromPdfPage(page);
                            y = 60;
                        }
                        graphics.DrawString(line, font, XBrushes.Black, 50, y);
                        y += 16;
                    }
                    graphics.Dispose();
                }
                if (pdf.PageCount == 0)
                    pdf.AddPage();
                var output = new MemoryStream();
                pdf.Save(output, false);
                return output.ToArray();
            }
        }

        private static byte[] WriteDocx(List<List<string>> pages)
        {
            var output = new MemoryStream();
            using (var doc = WordprocessingDocument.Create(output, WordprocessingDocumentType.Document))
            {
                var body = new W.Body();
                for (int i = 0; i < pages.Count; i++)
                {
                    if (i > 0)
                        body.Append(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                    body.Append(pages[i].Select(line => new W.Paragraph(new W.Run(new W.Text(line) { Space = SpaceProcessingModeValues.Preserve }))));
                }
                doc.AddMainDocumentPart().Document = new W.Document(body);
            }
            return output.ToArray();
        }

        private static byte[] WriteXlsx(List<List<string>> pages)
        {
            var output = new MemoryStream();
            using (var book = SpreadsheetDocument.Create(output, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbook = book.AddWorkbookPart();
                var sheets = new S.Sheets();
                workbook.Workbook = new S.Workbook(sheets);
                for (int i = 0; i < pages.Count; i++)
                {
                    var data = new S.SheetData(pages[i].Select((line, row) => new S.Row(line.Split('\t').Select(cell =>
                        new S.Cell(new S.InlineString(new S.Text(cell))) { DataType = S.CellValues.InlineString })) { RowIndex = (uint)row + 1 }));
                    WorksheetPart sheet = workbook.AddNewPart<WorksheetPart>();
                    sheet.Worksheet = new S.Worksheet(data);
                    sheets.Append(new S.Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = (uint)i + 1, Name = "Sheet" + (i + 1) });
                }
            }
            return output.ToArray();
        }

        private static byte[] WritePptx(List<List<string>> pages)
        {
            throw new NotSupportedException("Cannot write .pptx files.");
        }
    }
}
