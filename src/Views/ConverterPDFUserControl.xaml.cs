/*
 * Code-behind for a PDF conversion file list. Clicking an item's delete grid sends an
 * ItemFileDeleteArgs message carrying that item. The page-range box accepts only digits and
 * hyphens. Pressing into that box clears its "全部" text.
 */
using PDFConverter.Helper;
using CommunityToolkit.Mvvm.Messaging;
using PDFConverter.MessengerArgs;
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Views
{
    /// <summary>
    /// ConverterPDFUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConverterPDFUserControl : System.Windows.Controls.UserControl
    {
        public ConverterPDFUserControl()
        {
            InitializeComponent();
        }

        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            var listBox = TreeHelper.FindParent<ListBox>(grid)!;
            // The grid's DataContext is the bound item, and the ListBox maps it back to its
            // container, whose Content becomes the message payload.
            var listboxItem = listBox.ItemContainerGenerator.ContainerFromItem(grid.DataContext) as ListBoxItem;
            if (listboxItem != null)
            {
                // Removal is left to whatever recipients registered for ItemFileDeleteArgs; this
                // control does not touch the list itself.
                WeakReferenceMessenger.Default.Send(new ItemFileDeleteArgs(listboxItem.Content));
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void TxtPointPageIndex_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of characters other than 0-9 and '-'. Typed text such as
            // "3-5" passes, while "a" or "," is rejected by marking the input handled.
            Regex r = new Regex("[^0-9-]+");
            if (r.IsMatch(e.Text))
                e.Handled = true;
            else
                e.Handled = false;
        }

        private void SelectPageToConvertTb_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void SelectPageToConvertTb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBox;
            // When the box still shows "全部", it is cleared so that typing starts from an empty box
            // instead of appending.
            if (tb.Text.Equals("全部"))
                tb.Text = null;
        }
    }
}
