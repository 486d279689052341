/*
 * Tests the page-range text behind the page picker, parsing it into page numbers and formatting
 * picked pages back into text. It also tests UseCountFile, which keeps the free-use count in a
 * file so a new instance reads what an earlier one wrote.
 */
using System.IO;
using PDFConverter.Helper;
using PDFConverter.ViewModel;
using Xunit;

namespace PDFConverter.Tests
{
    public class PageRulesTests
    {
        [Fact]
        public void PageRangeTextGivesThePagesOfTheFile()
        {
            // With 10 pages, "1-3,5" gives pages 1 to 3 and page 5.
            Assert.Equal(new[] { 1, 2, 3, 5 }, PageRange.Parse("1-3,5", 10));
            // reversed parts, pages past the end and words are left as the picker expects
            Assert.Equal(new[] { 3, 4, 5, 9, 10 }, PageRange.Parse("5-3，9-12, x, 0", 10));
            Assert.Empty(PageRange.Parse("", 10));
        }

        [Fact]
        public void PickedPagesBecomeTheShortestRangeText()
        {
            // Pages are sorted and duplicates dropped, then consecutive runs collapse: 1,2,3
            // becomes "1-3" and 7,8 becomes "7-8".
            Assert.Equal("1-3,5,7-8", PageRange.Format(new[] { 8, 1, 2, 3, 5, 7, 2 }));
            // Formatting then parsing gives back the same page list.
            Assert.Equal(new[] { 1, 2, 3, 5, 7, 8 }, PageRange.Parse(PageRange.Format(new[] { 1, 2, 3, 5, 7, 8 }), 8));
        }

        [Fact]
        public void FreeUseCountSurvivesARestartAndBadContentCountsAsNone()
        {
            // The random directory doesn't exist yet, so the first Get finds no file and returns
            // 0, and Set has to write into a folder that is absent at first.
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var path = Path.Combine(dir, "UseCount.dat");
            try
            {
                Assert.Equal(0, new UseCountFile(path).Get());
                var counts = new UseCountFile(path);
                counts.Set(counts.Get() + 1);
                counts.Set(counts.Get() + 1);
                Assert.Equal(2, new UseCountFile(path).Get());

                File.WriteAllText(path, "not a number");
                // Content that isn't a number reads as 0 instead of throwing.
                Assert.Equal(0, new UseCountFile(path).Get());
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
