/*
 * Code-behind for the PDF split control: it filters what can be typed into the page fields, keeps
 * a flag set by keyboard edits that the list selection handler checks, and offers a static helper
 * that turns a list of page numbers into compact ranges.
 */
using PDFConverter.ViewModels;
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfSplitUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PdfSplitUserControl : UserControl
    {
        public PdfSplitUserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Starts true and is cleared by typing or by Back/Delete in the content box; while it is
        /// true, the selection handler returns at once.
        /// </summary>
        private bool IsMouseDownSelection = true;
        private void LstPdfImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsMouseDownSelection)
            {
                return;
            }
        }

        /// <summary>
        /// Collapses page numbers into runs, e.g. "1,2,3,5": st and el start at 1, the next tokens
        /// 2 and 3 move st to 3, then 5 jumps by 2, so "1-3" is added and both reset to 5, and the
        /// single 5 is added at the end, giving "1-3,5". Input is expected in ascending order;
        /// int.Parse throws on an empty token, such as one left by two separators in a row.
        /// </summary>
        public static string QueueString(string input)
        {
            ArrayList RESULT = new ArrayList();
            // Space, ASCII comma and full-width comma all count as separators.
            string[] s = input.Split(new char[] { ' ', ',', '，' });
            int el, st;
            int ev = 1;
            st = el = int.Parse(s[0]);
            foreach (string item in s)
            {
                ev = int.Parse(item);

                // A gap of more than one closes the current run; a step of 0 or 1 just extends it.
                if (ev - st > 1)
                {
                    if (el == st)
                    {
                        RESULT.Add(el);
                    }
                    else
                    {
                        RESULT.Add(string.Format("{0}-{1}", el, st));
                    }

                    st = el = ev;
                }
                else
                {
                    st = ev;

                }
            }
            if (el == st)
            {
                RESULT.Add(el);
            }
            else if (ev == el || ev == st)
            {
                RESULT.Add(string.Format("{0}-{1}", el, st));
            }

            return string.Join(",", RESULT.ToArray());
        }

        private void Uc_TbxContent_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Blocks any typed text containing characters other than digits and commas.
        /// </summary>
        private void TxtPointPageIndex_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9,]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Uc_TbxContent_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            IsMouseDownSelection = false;
            // Also allows the hyphen here, so ranges such as 2-5 can be typed.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9,-]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Uc_TbxContent_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete)
            {
                IsMouseDownSelection = false;
                var tb = sender as TextBox;
                // Deletions are routed to the text-changed handler with null event args, so they
                // take the same path as typed edits.
                Uc_TbxContent_TextChanged(tb, null);
            }
        }

        private void LstPdfImage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
