using System.Collections.Generic;
using System.Linq;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// Page range text of the page pickers: "1-3,5" is pages 1, 2, 3 and 5.
    /// </summary>
    public static class PageRange
    {
        /// <summary>
        /// Pages named by the text that lie in 1..pageCount, ascending and once each; a reversed
        /// part ("5-3") counts as 3-5, and parts that are not numbers are left out.
        /// </summary>
        public static List<int> Parse(string text, int pageCount)
        {
            var pages = new SortedSet<int>();
            if (string.IsNullOrWhiteSpace(text))
                return pages.ToList();
            foreach (var part in text.Split(new[] { ',', '，', ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                var bounds = part.Split(new[] { '-' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (bounds.Length == 0 || bounds.Length > 2)
                    continue;
                if (!int.TryParse(bounds[0], out int first))
                    continue;
                int last = first;
                if (bounds.Length == 2 && !int.TryParse(bounds[1], out last))
                    continue;
                if (first > last)
                {
                    var temp = first;
                    first = last;
                    last = temp;
                }
                for (int page = System.Math.Max(first, 1); page <= System.Math.Min(last, pageCount); page++)
                {
                    pages.Add(page);
                }
            }
            return pages.ToList();
        }

        /// <summary>
        /// The shortest text for the pages: runs of following pages become "a-b".
        /// </summary>
        public static string Format(IEnumerable<int> pages)
        {
            var sorted = pages.Distinct().OrderBy(p => p).ToList();
            var parts = new List<string>();
            int i = 0;
            while (i < sorted.Count)
            {
                int j = i;
                while (j + 1 < sorted.Count && sorted[j + 1] == sorted[j] + 1)
                    j++;
                parts.Add(i == j ? sorted[i].ToString() : $"{sorted[i]}-{sorted[j]}");
                i = j + 1;
            }
            return string.Join(",", parts);
        }
    }
}
