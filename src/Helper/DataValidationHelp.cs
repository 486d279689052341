/*
 * Checks a page-range string typed for a PDF against the page count and returns true when it is
 * acceptable. A count of -1 skips every check, and the literal "全部" accepts everything. Any other
 * text is split on hyphens into one or two page numbers, each of which must lie in 1..totalPage.
 */
using System.Linq;
using System.Windows;

namespace PDFConverter.Helper
{
    public class DataValidationHelp
    {

        /// <summary>
        /// PDF选择范围验证
        /// </summary>
        /// <param name="inputRange">输入范围</param>
        /// <param name="totalPage">总页数 -1不做验证</param>
        /// <returns></returns>
        public static bool ToPDFSelectRangeValidation(string inputRange, int totalPage)
        {
            //-1表示未知总数
            if (totalPage == -1) { return true; }
            if (inputRange.Equals("全部"))
            {
                return true;
            }
            else
            {
                // Empty pieces are dropped, so "-5" and "5-" each count as the single page 5. With
                // 10 pages, "3-7" yields 3 and 7, both in range, so it passes. "1-2-3" gives three
                // parts and fails.
                var sArray = inputRange.Split(new[] { '-' },System.StringSplitOptions.RemoveEmptyEntries);
                if (sArray.Count() == 1)
                {
                    if (int.TryParse(sArray[0], out var s1)
                        && s1 > 0
                        && s1 <= totalPage)
                    {
                        return true;
                    }
                }
                else if (sArray.Count() == 2)
                {
                    if (int.TryParse(sArray[0], out var s1)
                        && int.TryParse(sArray[1], out var s2)
                        && s1 > 0
                        && s2 > 0
                        && s1 <= totalPage
                        && s2 <= totalPage)
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }

            return false;
        }
    }
}
