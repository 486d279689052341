/*
 * Code-behind for the watermark page-range box. A flag tracks whether the text changes because of
 * list selection or because of typing. Typed characters are limited to digits, commas and hyphens.
 * A static helper turns a page list into compact ranges.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfAddWatermarkUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PdfAddWatermarkUserControl : UserControl
    {
        private bool IsMouseDownSelection = true;//是否由于选择框鼠标勾选导致的文本框更新
        public PdfAddWatermarkUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page text is refreshed only while IsMouseDownSelection is true; typing or deletion
        /// clears it, and nothing in this class sets it back to true.
        /// </summary>
        private void LstPdfImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsMouseDownSelection)
            {
                UpdateTxtPageIndexText();
            }

        }

        private void UpdateTxtPageIndexText()
        {
        }

        //页码序列转紧凑序列（如 1,2,3,5 转为 1-3,5；降序序列如 3,2,1 会转为 3-1）
        public static string QueueString(string input)
        {
            ArrayList queue = new ArrayList();
            // Splits on spaces, ASCII commas and full-width commas; an input with no numbers makes
            // sequence[0] throw IndexOutOfRangeException, and a non-numeric token makes int.Parse
            // throw FormatException.
            string[] sequence = input.Split(new[] { ' ', ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
            int last, first;
            int current = 1;
            first = last = int.Parse(sequence[0]);
            // A jump of more than 1 from the previous number closes the current run (as a single
            // number or first-last) and starts a new one; any other step, including equal or lower
            // numbers, extends the run.
            foreach (string oneStr in sequence)
            {
                current = int.Parse(oneStr);
                if (current - last > 1)
                {
                    if (first == last)
                    {
                        queue.Add(first);
                    }
                    else
                    {
                        queue.Add(string.Format("{0}-{1}", first, last));
                    }
                    last = first = current;
                }
                else
                {
                    last = current;
                }
            }
            {
                // After the loop, last always equals the final number, so the else-if holds
                // whenever first differs from last; for 1,2,3,5 the loop adds "1-3" and this step
                // adds 5, giving "1-3,5".
                if (first == last)
                {
                    queue.Add(first);
                }
                else if (current == first || current == last)
                {
                    queue.Add(string.Format("{0}-{1}", first, last));
                }
            }
            return string.Join(",", queue.ToArray());
        }

        private void Uc_TbxContent_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void Uc_TbxContent_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            IsMouseDownSelection = false;//输入框的内容变化仅由用户输入
            // Any typed chunk holding a character other than a digit, ASCII comma or hyphen is
            // rejected, so spaces and full-width commas can't be typed even though QueueString
            // accepts them.
            Regex re = new Regex("[^0-9,-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void Uc_TbxContent_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            //强制更新输入框内容
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                IsMouseDownSelection = false;
                TextBox root = sender as TextBox;
                // Null event args are passed, so the handler must not read e.
                Uc_TbxContent_TextChanged(root, null);
            }
        }
    }
}
