using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Enums;
using PDFConverter.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDFConverter.Helper.PDFHelp
{
    /// <summary>
    /// PDF合并: several files into one, and several pages of one file onto each sheet.
    /// </summary>
    public static partial class PDFMergeHelp
    {
        /// <summary>
        /// 多页合一: puts numOfMergePages pages on each sheet, in a grid of ceil(sqrt(N)) columns;
        /// the sheet is the first page's size, turned landscape when there are more columns than
        /// rows. Only the selected pages are used (all pages when none are selected), so a free
        /// user's page limit carries over. False when N is below 1 or no page is left.
        /// </summary>
        public static Task<bool> MergePDFMultiplePagesToSingle(string sourcePath, string outFilePath, int numOfMergePages, SelectPageModel selectPageModel)
        {
            return Task.Run(() =>
            {
                if (numOfMergePages < 1)
                {
                    return false;
                }
                var reader = new PdfReader(sourcePath);
                try
                {
                    var pages = SelectedPages(selectPageModel?.PdfPageSelectIndex, reader.NumberOfPages);
                    if (pages.Count == 0)
                    {
                        return false;
                    }
                    int columns = (int)Math.Ceiling(Math.Sqrt(numOfMergePages));
                    int rows = (int)Math.Ceiling(numOfMergePages / (double)columns);
                    Rectangle first = reader.GetPageSizeWithRotation(pages[0]);
                    float sheetWidth = first.Width, sheetHeight = first.Height;
                    if ((columns > rows) != (sheetWidth > sheetHeight))
                    {
                        sheetWidth = first.Height;
                        sheetHeight = first.Width;
                    }
                    float cellWidth = sheetWidth / columns, cellHeight = sheetHeight / rows;

                    using (var stream = new FileStream(outFilePath, FileMode.Create))
                    {
                        var document = new Document(new Rectangle(sheetWidth, sheetHeight), 0, 0, 0, 0);
                        var writer = PdfWriter.GetInstance(document, stream);
                        document.Open();
                        PdfContentByte content = writer.DirectContent;
                        for (int i = 0; i < pages.Count; i++)
                        {
                            int slot = i % numOfMergePages;
                            if (slot == 0 && i > 0)
                            {
                                document.NewPage();
                            }
                            int column = slot % columns, row = slot / columns;
                            AddPage(writer, content, reader, pages[i], column * cellWidth, sheetHeight - (row + 1) * cellHeight, cellWidth, cellHeight);
                        }
                        document.Close();
                    }
                    return true;
                }
                finally
                {
                    reader.Close();
                }
            });
        }

        /// <summary>
        /// Writes the given files into one, in list order. Each entry is a file and the 1-based
        /// pages taken from it (all pages when the list is null or empty). With a size other than
        /// Original every page is scaled onto a sheet of that size; Original keeps each page as it is.
        /// </summary>
        internal static (bool, string) MergeFiles(IList<KeyValuePair<string, List<int>>> files, string outFilePath, PDFSizeEnum pdfSize)
        {
            var readers = new List<PdfReader>();
            try
            {
                using (var stream = new FileStream(outFilePath, FileMode.Create))
                {
                    Document document = new Document();
                    PdfWriter writer = null;
                    PdfCopy copy = null;
                    if (pdfSize == PDFSizeEnum.Original)
                    {
                        copy = new PdfCopy(document, stream);
                    }
                    else
                    {
                        document = new Document(PageSize(pdfSize, PDFDirectionEnum.Portrait), 0, 0, 0, 0);
                        writer = PdfWriter.GetInstance(document, stream);
                    }
                    document.Open();
                    bool firstPage = true;
                    foreach (var file in files)
                    {
                        var reader = new PdfReader(file.Key);
                        readers.Add(reader);
                        foreach (int page in SelectedPages(file.Value, reader.NumberOfPages))
                        {
                            if (copy != null)
                            {
                                copy.AddPage(copy.GetImportedPage(reader, page));
                                continue;
                            }
                            if (!firstPage)
                            {
                                document.NewPage();
                            }
                            firstPage = false;
                            var sheet = document.PageSize;
                            AddPage(writer, writer.DirectContent, reader, page, 0, 0, sheet.Width, sheet.Height);
                        }
                    }
                    document.Close();
                }
                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                try { File.Delete(outFilePath); } catch { }
                return (false, ex.Message);
            }
            finally
            {
                readers.ForEach(r => r.Close());
            }
        }

        /// <summary>
        /// The standard sheet of a size, in points, turned to the direction.
        /// </summary>
        internal static Rectangle PageSize(PDFSizeEnum size, PDFDirectionEnum direction)
        {
            Rectangle rect;
            switch (size)
            {
                case PDFSizeEnum.A3: rect = iTextSharp.text.PageSize.A3; break;
                case PDFSizeEnum.A5: rect = iTextSharp.text.PageSize.A5; break;
                case PDFSizeEnum.B5: rect = iTextSharp.text.PageSize.B5; break;
                case PDFSizeEnum.Letter: rect = iTextSharp.text.PageSize.Letter; break;
                default: rect = iTextSharp.text.PageSize.A4; break;
            }
            return direction == PDFDirectionEnum.Landscape ? new Rectangle(rect.Height, rect.Width) : new Rectangle(rect.Width, rect.Height);
        }

        /// <summary>
        /// The valid, distinct pages of a selection in the given order; all pages when empty.
        /// </summary>
        internal static List<int> SelectedPages(IList<int> selection, int pageCount)
        {
            if (selection == null || selection.Count == 0)
            {
                return Enumerable.Range(1, pageCount).ToList();
            }
            return selection.Where(p => p >= 1 && p <= pageCount).Distinct().ToList();
        }

        /// <summary>
        /// Draws a page (with its /Rotate applied) scaled to fit and centred in the box.
        /// </summary>
        private static void AddPage(PdfWriter writer, PdfContentByte content, PdfReader reader, int page, float x, float y, float width, float height)
        {
            PdfImportedPage imported = writer.GetImportedPage(reader, page);
            Rectangle size = reader.GetPageSizeWithRotation(page);
            int rotation = reader.GetPageRotation(page);
            float scale = Math.Min(width / size.Width, height / size.Height);
            float offsetX = x + (width - size.Width * scale) / 2;
            float offsetY = y + (height - size.Height * scale) / 2;
            switch (rotation)
            {
                case 90:
                    content.AddTemplate(imported, 0, -scale, scale, 0, offsetX, offsetY + size.Height * scale);
                    break;
                case 180:
                    content.AddTemplate(imported, -scale, 0, 0, -scale, offsetX + size.Width * scale, offsetY + size.Height * scale);
                    break;
                case 270:
                    content.AddTemplate(imported, 0, scale, -scale, 0, offsetX + size.Width * scale, offsetY);
                    break;
                default:
                    content.AddTemplate(imported, scale, 0, 0, scale, offsetX, offsetY);
                    break;
            }
        }
    }
}
