/*
 * Extracts the text of each PDF page with PdfPig and writes it into a new .xlsx workbook, with one
 * worksheet per page named "Page N". Each non-empty text line becomes a row. The line is split
 * into columns wherever it has a tab or a run of two or more whitespace characters, so loosely
 * aligned tables fall into separate cells. Every cell is stored as a string, and GetCellReference
 * turns a zero-based column index and a row number into an A1-style reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using PDFConverter.Models;
using UglyToad.PdfPig;
using Path = System.IO.Path;

namespace PDFConverter.Services
{
    public class PdfToExcelConverter : IPdfConverter
    {
        public string[] SupportedInputExtensions => new[] { ".pdf" };
        public string OutputExtension => ".xlsx";
        public ConversionType ConversionType => ConversionType.PdfToExcel;

        public async Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null,
            CancellationToken cancellationToken = default)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using var document = UglyToad.PdfPig.PdfDocument.Open(task.SourcePath);
                    var totalPages = document.NumberOfPages;

                    // The output package is created before any page is read, so a partial file can
                    // exist if the work is cancelled; the cancel handler deletes it.
                    using var excelDocument = SpreadsheetDocument.Create(task.OutputPath,
                        SpreadsheetDocumentType.Workbook);
                    var workbookPart = excelDocument.AddWorkbookPart();
                    workbookPart.Workbook = new Workbook();

                    var sheets = workbookPart.Workbook.AppendChild(new Sheets());

                    for (int i = 1; i <= totalPages; i++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        var pageText = document.GetPage(i).Text;
                        
                        var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                        worksheetPart.Worksheet = new Worksheet(new SheetData());

                        // SheetId has to be unique within the workbook, and the one-based page
                        // number provides that; Id links the entry to the part added just above.
                        var sheet = new Sheet
                        {
                            Id = workbookPart.GetIdOfPart(worksheetPart),
                            SheetId = (uint)i,
                            Name = $"Page {i}"
                        };
                        sheets.Append(sheet);

                        var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>()!;
                        
                        // Blank lines are dropped, so row numbers count only non-empty lines.
                        var lines = pageText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        uint rowIndex = 1;

                        foreach (var line in lines)
                        {
                            var row = new Row { RowIndex = rowIndex };
                            
                            // For example, "Name  Qty\t5" splits into "Name", "Qty" and "5"; a
                            // single space does not split a cell.
                            var cells = System.Text.RegularExpressions.Regex.Split(line.Trim(), @"\s{2,}|\t");
                            
                            for (int colIndex = 0; colIndex < cells.Length; colIndex++)
                            {
                                var cellReference = GetCellReference(colIndex, rowIndex);
                                var cell = new Cell
                                {
                                    CellReference = cellReference,
                                    DataType = CellValues.String,
                                    CellValue = new CellValue(cells[colIndex].Trim())
                                };
                                row.Append(cell);
                            }

                            sheetData.Append(row);
                            rowIndex++;
                        }

                        // Pages are one-based, so i / totalPages is already the fraction done; for
                        // example, four pages report 25, 50, 75, 100.
                        progress?.Report((int)((double)i / totalPages * 100));
                    }

                    // Saves the workbook XML. The package itself is flushed to disk when
                    // excelDocument is disposed at the end of the using scope.
                    workbookPart.Workbook.Save();
                    return true;
                }
                catch (OperationCanceledException)
                {
                    if (File.Exists(task.OutputPath)) File.Delete(task.OutputPath);
                    throw;
                }
                catch (Exception ex)
                {
                    task.ErrorMessage = ex.Message;
                    return false;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Uses a bijective base-26 form, which is why 1 is subtracted after each division. For
        /// example, column 0 gives "A" and 25 gives "Z". Column 27 gives 27 % 26 = 1 → "B", then 27
        /// / 26 − 1 = 0 → "A", so the result is "AB"; with row 3 the reference is "AB3".
        /// </summary>
        private static string GetCellReference(int columnIndex, uint rowIndex)
        {
            string columnName = "";
            int dividend = columnIndex;
            while (dividend >= 0)
            {
                columnName = (char)('A' + dividend % 26) + columnName;
                dividend = dividend / 26 - 1;
            }
            return $"{columnName}{rowIndex}";
        }
    }
}
