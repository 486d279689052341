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
            // Every conversion passes through these plain text lines, so images, fonts, tables and
            // layout never reach the output. A real document converter carries those over.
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

        private const string P = "http://schemas.openxmlformats.org/presentationml/2006/main";
        private const string Ad = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// One slide a page, its lines in one text box, on a blank master and layout.
        /// </summary>
        private static byte[] WritePptx(List<List<string>> pages)
        {
            var output = new MemoryStream();
            using (var deck = PresentationDocument.Create(output, PresentationDocumentType.Presentation))
            {
                PresentationPart presentation = deck.AddPresentationPart();
                SlideMasterPart master = presentation.AddNewPart<SlideMasterPart>();
                SlideLayoutPart layout = master.AddNewPart<SlideLayoutPart>();
                layout.AddPart(master);
                ThemePart theme = master.AddNewPart<ThemePart>();
                presentation.AddPart(theme);
                Feed(theme, $@"<a:theme xmlns:a=""{Ad}"" name=""Plain""><a:themeElements><a:clrScheme name=""Plain"">" +
                    string.Concat(new[] { "dk1", "lt1", "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" }
                        .Select((n, i) => $@"<a:{n}><a:srgbClr val=""{(i % 2 == 0 ? "000000" : "FFFFFF")}""/></a:{n}>")) +
                    @"</a:clrScheme><a:fontScheme name=""Plain""><a:majorFont><a:latin typeface=""Arial""/><a:ea typeface=""""/><a:cs typeface=""""/></a:majorFont>" +
                    @"<a:minorFont><a:latin typeface=""Arial""/><a:ea typeface=""""/><a:cs typeface=""""/></a:minorFont></a:fontScheme><a:fmtScheme name=""Plain"">" +
                    Repeat("fillStyleLst", @"<a:solidFill><a:schemeClr val=""phClr""/></a:solidFill>") +
                    Repeat("lnStyleLst", @"<a:ln w=""9525""><a:solidFill><a:schemeClr val=""phClr""/></a:solidFill></a:ln>") +
                    Repeat("effectStyleLst", "<a:effectStyle><a:effectLst/></a:effectStyle>") +
                    Repeat("bgFillStyleLst", @"<a:solidFill><a:schemeClr val=""phClr""/></a:solidFill>") +
                    "</a:fmtScheme></a:themeElements></a:theme>");
                Feed(layout, $@"<p:sldLayout xmlns:p=""{P}"" xmlns:a=""{Ad}"" xmlns:r=""{R}"" type=""blank""><p:cSld name=""Blank"">{Tree("")}</p:cSld></p:sldLayout>");
                Feed(master, $@"<p:sldMaster xmlns:p=""{P}"" xmlns:a=""{Ad}"" xmlns:r=""{R}""><p:cSld>{Tree("")}</p:cSld>" +
                    @"<p:clrMap bg1=""lt1"" tx1=""dk1"" bg2=""lt2"" tx2=""dk2"" accent1=""accent1"" accent2=""accent2"" accent3=""accent3"" accent4=""accent4"" accent5=""accent5"" accent6=""accent6"" hlink=""hlink"" folHlink=""folHlink""/>" +
                    $@"<p:sldLayoutIdLst><p:sldLayoutId id=""2147483649"" r:id=""{master.GetIdOfPart(layout)}""/></p:sldLayoutIdLst></p:sldMaster>");
                var slideIds = new StringBuilder();
                for (int i = 0; i < pages.Count; i++)
                {
                    SlidePart slide = presentation.AddNewPart<SlidePart>();
                    slide.AddPart(layout);
                    string paragraphs = string.Concat(pages[i].Select(line => $"<a:p><a:r><a:t>{WebUtility.HtmlEncode(line)}</a:t></a:r></a:p>"));
                    string box = $@"<p:sp><p:nvSpPr><p:cNvPr id=""2"" name=""Text""/><p:cNvSpPr txBox=""1""/><p:nvPr/></p:nvSpPr><p:spPr><a:xfrm><a:off x=""457200"" y=""457200""/><a:ext cx=""8229600"" cy=""5943600""/></a:xfrm><a:prstGeom prst=""rect""><a:avLst/></a:prstGeom></p:spPr>" +
                        $"<p:txBody><a:bodyPr/><a:lstStyle/>{(paragraphs.Length > 0 ? paragraphs : "<a:p/>")}</p:txBody></p:sp>";
                    Feed(slide, $@"<p:sld xmlns:p=""{P}"" xmlns:a=""{Ad}"" xmlns:r=""{R}""><p:cSld>{Tree(box)}</p:cSld></p:sld>");
                    slideIds.Append($@"<p:sldId id=""{256 + i}"" r:id=""{presentation.GetIdOfPart(slide)}""/>");
                }
                Feed(presentation, $@"<p:presentation xmlns:p=""{P}"" xmlns:a=""{Ad}"" xmlns:r=""{R}""><p:sldMasterIdLst><p:sldMasterId id=""2147483648"" r:id=""{presentation.GetIdOfPart(master)}""/></p:sldMasterIdLst>" +
                    $@"<p:sldIdLst>{slideIds}</p:sldIdLst><p:sldSz cx=""9144000"" cy=""6858000""/><p:notesSz cx=""6858000"" cy=""9144000""/></p:presentation>");
            }
            return output.ToArray();
        }

        private static string Tree(string shapes) =>
            @"<p:spTree><p:nvGrpSpPr><p:cNvPr id=""1"" name=""""/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>" + shapes + "</p:spTree>";

        private static string Repeat(string list, string item) => $"<a:{list}>{item}{item}{item}</a:{list}>";

        private static void Feed(OpenXmlPart part, string xml)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                part.FeedData(stream);
        }
    }
}
