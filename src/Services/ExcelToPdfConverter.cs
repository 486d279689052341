/*
 * Renders an Excel workbook into a PDF by drawing each worksheet's cells as a plain grid of text
 * boxes. It opens the workbook read-only with the Open XML SDK and adds one landscape page for
 * each sheet that has data. PDFsharp writes the cell text, and cells or rows that do not fit on
 * that single page are dropped. Progress is reported once per sheet, and shared-string cells are
 * resolved to their text by GetCellValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using PDFConverter.Models;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PDFConverter.Services
{
    public class ExcelToPdfConverter : IPdfConverter
    {
        public string[] SupportedInputExtensions => new[] { ".xlsx", ".xls" };
        public string OutputExtension => ".pdf";
        public ConversionType ConversionType => ConversionType.ExcelToPdf;

        public async Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null,
            CancellationToken cancellationToken = default)
        {
            // The work runs on the thread pool. The token given to Task.Run only stops the work
            // from starting if it is already cancelled; after that, the per-sheet check in the
            // loop observes it.
            return await Task.Run(() =>
            {
                try
                {
                    using var spreadsheetDocument = SpreadsheetDocument.Open(task.SourcePath, false);
                    var workbookPart = spreadsheetDocument.WorkbookPart;
                    if (workbookPart == null)
                    {
                        task.ErrorMessage = "无法读取Excel文档内容";
                        return false;
                    }

                    using var outputDocument = new PdfDocument();
                    // Both fonts are created once and reused on every page.
                    var font = new XFont("Microsoft YaHei", 10);
                    var boldFont = new XFont("Microsoft YaHei", 11, XFontStyleEx.Bold);

                    // A workbook with no Sheets element gives an empty list, so the loop adds no
                    // pages and the progress division is never reached.
                    var sheets = workbookPart.Workbook?.Sheets?.Elements<Sheet>().ToList() ?? new List<Sheet>();
                    var totalSheets = sheets.Count;

                    for (int sheetIndex = 0; sheetIndex < totalSheets; sheetIndex++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var sheet = sheets[sheetIndex];
                        // Sheet.Id is the relationship id that links the sheet entry to its
                        // worksheet part.
                        var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id!);
                        // Skipped sheets add no page, but they still count toward totalSheets for
                        // progress.
                        if (worksheetPart == null) continue;

                        var sheetData = worksheetPart.Worksheet?.GetFirstChild<SheetData>();
                        if (sheetData == null) continue;

                        // 842 by 595 points is A4 in landscape.
                        var page = outputDocument.AddPage();
                        page.Width = XUnit.FromPoint(842);
                        page.Height = XUnit.FromPoint(595);

                        using var gfx = XGraphics.FromPdfPage(page);

                        // A 40-point margin is used on the top and left; the sheet title sits at
                        // the top, and the first row starts 30 points below it.
                        double yPos = 40;
                        gfx.DrawString($"Sheet: {sheet.Name}", boldFont, XBrushes.Black,
                            new XPoint(40, yPos));
                        yPos += 30;

                        foreach (var row in sheetData.Elements<Row>().ToList())
                        {
                            double xPos = 40;
                            foreach (var cell in row.Elements<Cell>().ToList())
                            {
                                var cellValue = GetCellValue(cell, workbookPart);
                                // Every cell is a fixed 100 by 20 box whatever its content, with
                                // the text baseline 5 points in from the left and 15 points down.
                                var cellRect = new XRect(xPos, yPos, 100, 20);

                                gfx.DrawRectangle(XPens.LightGray, cellRect);
                                gfx.DrawString(cellValue, font, XBrushes.Black,
                                    new XPoint(xPos + 5, yPos + 15));

                                xPos += 100;

                                // With a width of 842, the limit is 802. After seven cells xPos is
                                // 740, so an eighth cell is drawn, and then xPos reaches 840 and
                                // the row stops: at most eight columns are drawn.
                                if (xPos > page.Width.Point - 40)
                                    break;
                            }
                            yPos += 20;

                            // Rows start at y 70 and the limit is 555. The 25th row is drawn at
                            // 550, after which yPos becomes 570 and the sheet stops: at most 25
                            // rows.
                            if (yPos > page.Height.Point - 40)
                                break;
                        }

                        // The percentage is based on sheets finished; for example, three sheets
                        // report 33, 66, then 100.
                        progress?.Report((int)((double)(sheetIndex + 1) / totalSheets * 100));
                    }

                    outputDocument.Save(task.OutputPath);
                    return true;
                }
                catch (OperationCanceledException)
                {
                    // On cancellation, any file at the output path is removed and the exception is
                    // rethrown, so the caller sees a cancellation rather than a false result.
                    if (File.Exists(task.OutputPath)) File.Delete(task.OutputPath);
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, including an unreadable file, is stored as the task's
                    // message and returned as false.
                    task.ErrorMessage = ex.Message;
                    return false;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Returns the cell's stored text, or "" when it has no value. For a shared-string cell the
        /// stored text is an index into the shared string table, so "3" becomes the text of the
        /// fourth entry. Numbers and dates come back as raw stored text, unformatted.
        /// </summary>
        private static string GetCellValue(Cell cell, WorkbookPart workbookPart)
        {
            var value = cell.CellValue?.InnerText ?? "";

            if (cell.DataType?.Value == CellValues.SharedString)
            {
                var stringTable = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                if (stringTable?.SharedStringTable != null &&
                    int.TryParse(value, out int index))
                {
                    value = stringTable.SharedStringTable.ElementAt(index).InnerText;
                }
            }

            return value;
        }
    }
}
