/*
 * Drives the print layout of XPrintDocument through a stub whose pages have fixed sizes and whose
 * drawing only records its arguments, so the layout is checked without a printer or a PDF. One
 * test checks how sheets are counted for a rows-by-columns layout and clipped to the printer's
 * page range. The other draws a single sheet into a bitmap and checks which page lands in which
 * cell and which pages are turned.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using PDFConverter.Controls.Print;
using Xunit;

namespace PDFConverter.Tests
{
    public class PrintLayoutTests
    {
        /// <summary>Pages of the given sizes; records where each page would be drawn.</summary>
        private class FixedPagesDocument : XPrintDocument
        {
            /// <summary>
            /// The sizes are indexed from 0, while print pages are numbered from 1.
            /// </summary>
            private readonly SizeF[] _sizes;
            /// <summary>
            /// Calls are kept in the order they were made, so a test can read the page order on a
            /// sheet.
            /// </summary>
            public readonly List<XPrintDrawPageArgs> Drawn = new List<XPrintDrawPageArgs>();

            public FixedPagesDocument(params SizeF[] sizes) { _sizes = sizes; }

            /// <summary>
            /// The document has exactly as many pages as sizes given.
            /// </summary>
            public override int MaxDocumentPageNo => _sizes.Length;

            protected override SizeF GetActualPageSize(int pageNo) => _sizes[pageNo - 1];

            protected override void DrawPage(XPrintDrawPageArgs e) => Drawn.Add(e);
        }

        /// <summary>
        /// A4 in points, in both orientations.
        /// </summary>
        private static readonly SizeF Portrait = new SizeF(595, 842), Landscape = new SizeF(842, 595);

        [Fact]
        public void PrintRangeCountsSheetsOfTheLayout()
        {
            // CurrentPrintNo starts at 7, beyond the 3 sheets, and the test expects
            // CalcPrintNoInfo to bring it down to 3.
            var doc = new FixedPagesDocument(Portrait, Portrait, Portrait, Portrait, Portrait, Portrait, Portrait, Portrait, Portrait) { CurrentPrintNo = 7 };
            doc.XPrintSettings.PrintMode = XPrintMode.Multipage;
            doc.XPrintSettings.Row = 2;
            // With 2 x 2 pages a sheet, 9 pages need 3 sheets (4 + 4 + 1).
            doc.XPrintSettings.Column = 2;
            doc.CalcPrintNoInfo();
            Assert.Equal((1, 3, 3), (doc.MinPrintNo, doc.MaxPrintNo, doc.CurrentPrintNo));

            doc.PrinterSettings.PrintRange = PrintRange.SomePages;
            doc.PrinterSettings.FromPage = 2;
            // The range counts sheets, so ToPage 99 is cut to the last sheet, 3, and FromPage 2 is
            // kept.
            doc.PrinterSettings.ToPage = 99;
            doc.GetPrintNoRange(out int from, out int to);
            Assert.Equal((2, 3), (from, to));

            // Normal mode prints one page a sheet, so the range becomes all 9 pages.
            doc.XPrintSettings.PrintMode = XPrintMode.Normal;
            doc.CalcPrintNoInfo();
            doc.PrinterSettings.PrintRange = PrintRange.AllPages;
            doc.GetPrintNoRange(out from, out to);
            Assert.Equal((1, 9), (from, to));
        }

        [Fact]
        public void SheetPlacesPagesInOrderAndTurnsThoseThatDoNotFit()
        {
            var doc = new FixedPagesDocument(Portrait, Portrait, Portrait, Portrait, Landscape, Portrait, Portrait);
            doc.XPrintSettings.PrintMode = XPrintMode.Multipage;
            doc.XPrintSettings.Row = 2;
            doc.XPrintSettings.Column = 2;
            // Vertical order fills a column top to bottom before moving to the next column.
            doc.XPrintSettings.PageOrder = XPrintPageOrder.Vertical;
            doc.CalcPrintNoInfo();

            // the sheet's printable area, as preview and printer hand it in (no printer here)
            using (var sheet = new Bitmap(800, 1200))
            using (var graphics = Graphics.FromImage(sheet))
            {
                // Sheet 2 would hold pages 5 to 8, and only 7 pages exist; the final true marks
                // this as a preview, checked below.
                doc.DrawSheet(graphics, 2, new RectangleF(0, 0, 800, 1200), true);
            }

            // sheet 2 holds pages 5-7, column by column: 5 above 6, 7 in the second column
            Assert.Equal(new[] { 5, 6, 7 }, doc.Drawn.ConvertAll(d => d.PageNo));
            var p5 = doc.Drawn[0].DrawRectangle; var p6 = doc.Drawn[1].DrawRectangle; var p7 = doc.Drawn[2].DrawRectangle;
            // An 800 x 1200 area split 2 x 2 gives cells of 400 x 600, so page 6 must be in the
            // lower left cell and page 7 in the upper right.
            Assert.True(p6.Y >= 600 && p6.X < 400 && p7.X >= 400 && p7.Y < 600);
            // the landscape page is turned to fill its upright cell, its long side along the cell's
            Assert.True(doc.Drawn[0].Rotation);
            Assert.False(doc.Drawn[1].Rotation);
            Assert.True(p5.Height > p5.Width && p5.Width <= 400 && p5.Height <= 600);
            Assert.True(doc.Drawn[0].IsPreview);
        }
    }
}
