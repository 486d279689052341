/*
 * Code-behind for a page-thumbnail list where the page selection and a text box of page ranges
 * drive each other. A mouse selection rebuilds the box text through UpdateTxtPageIndexText and
 * QueueString, and stores the sorted page numbers on the shared PDFPageExport view model. Typing
 * or deleting in the box clears IsMouseDownSelection; the text-changed handler then re-checks
 * pages from the parsed ranges and sets the flag back. Both paths refresh the export command's
 * can-execute state. Double-clicking an item renders that page into a modal preview, and item load
 * and unload are forwarded to view model commands.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.ViewModels;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfPageExportUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PdfPageExportUserControl : UserControl
    {
        public PdfPageExportUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True while the list drives the selection. The text-input and key-up handlers set it
        /// false so that the next text change is parsed as typed input, and that handler resets it
        /// to true.
        /// </summary>
        private bool IsMouseDownSelection = true;

        //选择
        private void LstPdfImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While typed input is being applied, this skips rebuilding the box text from the list
            // selection.
            if (IsMouseDownSelection)
            {
                UpdateTxtPageIndexText();
                ViewModelLocator.Instance.PDFPageExport.PdfPageExportCommand.NotifyCanExecuteChanged();
            }
        }
        private void UpdateTxtPageIndexText()
        {
            // Returning here also keeps QueueString from receiving an empty string, which
            // int.Parse would reject.
            if (LstPdfImage.SelectedItems.Count <= 0)
            {
                TxtPageIndex.Text = string.Empty;
                return;
            }
            // Page numbers are sorted ascending because QueueString merges only consecutive values
            // that arrive in increasing order.
            var pageIndex = LstPdfImage.SelectedItems.Cast<PdfPageInfo>()
                .OrderBy(x => x.PageIndex)
                .OrderBy(y => y.PageIndex)
                .Select(x => x.PageIndex)
                .ToList();

            TxtPageIndex.Text = QueueString(string.Join(",", pageIndex));
            // Moves the caret to the end of the rebuilt text.
            TxtPageIndex.SelectionStart = TxtPageIndex.Text.Length;
            ViewModelLocator.Instance.PDFPageExport.PdfPageSelectIndex = pageIndex;
        }

        /// <summary>
        /// 整理字符串
        /// </summary>
        public static string QueueString(string input)
        {
            // Collapses an ascending list of page numbers into ranges. num3 holds the start of the
            // current run and num2 its last value, and a gap greater than one closes the run.
            // Example: "1,2,3,5,7,8" gives the runs 1-3, 5 and 7-8, returned as "1-3,5,7-8". Equal
            // neighbours (difference zero) stay in the same run. Every entry must parse as an int,
            // otherwise int.Parse throws.
            var arrayList = new ArrayList();
            var array = input.Split(new[] { ' ', ',', '，' });
            var num = 1;
            int num3;
            var num2 = num3 = int.Parse(array[0]);
            foreach (var t in array)
            {
                num = int.Parse(t);
                if (num - num2 > 1)
                {
                    if (num3 == num2)
                    {
                        arrayList.Add(num3);
                    }
                    else
                    {
                        arrayList.Add($"{num3}-{num2}");
                    }

                    num2 = num3 = num;
                }
                else
                {
                    num2 = num;
                }
            }

            // After the loop the last run is still pending; a single value is added as a number, a
            // longer run as "start-end".
            if (num3 == num2)
            {
                arrayList.Add(num3);
            }
            else if (num == num3 || num == num2)
            {
                arrayList.Add($"{num3}-{num2}");
            }

            return string.Join(",", arrayList.ToArray());
        }

        //输入页码后联动页码
        private void Uc_TbxContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Acts only when the change came from typing or deleting, not when the list selection
            // rewrote the text.
            if (!IsMouseDownSelection)
            {
                if (LstPdfImage.Items.Count <= 0)
                {
                    return;
                }

                // Every page is unchecked first, so the result reflects only what the text now
                // lists.
                foreach (var item in LstPdfImage.Items)
                {
                    (item as PdfPageInfo).IsChecked = false;
                }
                var tbx = sender as TextBox;
                if (!string.IsNullOrWhiteSpace(tbx.Text))
                {
                    var intArr = tbx.Text.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in intArr)
                    {
                        // Empty parts are dropped, so "3-" or "-3" is treated as the single page
                        // 3; tokens with more than two parts are ignored.
                        var pageArr = item.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        if (pageArr.Count() == 1)
                        {
                            if (int.TryParse(pageArr[0], out int index) && index > 0)
                            {
                                // A single page above the page count is clamped to the last page,
                                // e.g. "99" in a 10-page document checks page 10; zero and
                                // negative numbers are ignored.
                                var pageIndex = index > LstPdfImage.Items.Count ? LstPdfImage.Items.Count : index;
                                if (LstPdfImage.Items[pageIndex - 1] is PdfPageInfo entity)
                                {
                                    entity.IsChecked = true;
                                }
                            }

                        }
                        else if (pageArr.Count() == 2 && int.TryParse(pageArr[0], out int startIndex) && int.TryParse(pageArr[1], out int endIndex))
                        {
                            // Pages outside 1..Count are skipped, so "0-3" checks pages 1 to 3,
                            // and a reversed range such as "5-2" checks nothing.
                            for (int i = startIndex; i <= endIndex; i++)
                            {
                                if (i < 1 || i > LstPdfImage.Items.Count)
                                {
                                    continue;
                                }
                                if (LstPdfImage.Items[i - 1] is PdfPageInfo entity)
                                {
                                    entity.IsChecked = true;
                                }
                            }
                        }
                    }

                }
                ViewModelLocator.Instance.PDFPageExport.PdfPageExportCommand.NotifyCanExecuteChanged();
                // Restores list-driven mode for later mouse selection.
                IsMouseDownSelection = true;
            }
        }

        private void Uc_TbxContent_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks the coming text change as typed input; characters other than digits, commas
            // and hyphens are rejected.
            IsMouseDownSelection = false;
            Regex re = new Regex("[^0-9,-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void Uc_TbxContent_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Backspace and Delete raise no text-input event, so the flag is cleared here and the
            // parser is called directly; it does not use its event args.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                IsMouseDownSelection = false;
                var tbx = sender as TextBox;
                Uc_TbxContent_TextChanged(tbx, null);
            }
        }

        //ListBox项双击事件
        private async void LstPdfImage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ViewModelLocator.Instance.PDFPageExport.CurrentDocument != null)
            {
                // Any exception from the cast or the rendering is caught and discarded, so a
                // failed preview simply opens no window.
                try
                {
                    // PageIndex is 1-based, while the renderer takes a 0-based index clamped at 0.
                    int selectIndex = (((sender as ListBoxItem).DataContext as PdfPageInfo).PageIndex) - 1;
                    selectIndex = selectIndex < 0 ? 0 : selectIndex;
                    var image = await ImageHelp.GetPDFImageForPageIndex(ViewModelLocator.Instance.PDFPageExport.CurrentDocument, selectIndex);
                    if (image != null)
                    {
                        PicturePreviewWindow ppw = new PicturePreviewWindow(image)
                        {
                            Owner = Application.Current.MainWindow,
                            Width = Application.Current.MainWindow.Width,
                            Height = Application.Current.MainWindow.Height
                        };
                        // The preview is owned by the main window, sized to it and shown modally.
                        ppw.ShowDialog();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            var item = sender as ListBoxItem;
            ViewModelLocator.Instance.PDFPageExport.ListBoxItemloadedCommand.Execute(item);
        }

        private void ListBoxItem_Unloaded(object sender, RoutedEventArgs e)
        {
            var item = sender as ListBoxItem;
            ViewModelLocator.Instance.PDFPageExport.ListBoxItemUnloadedCommand.Execute(item);
        }
    }
}
