/*
 * Code-behind for the conversion list and its page-selection box. The delete icon handler works
 * like the actions control: it sends the clicked item's content in a delete message. Clicking the
 * page box clears its "全部" placeholder so the user can enter pages. Typed input is limited to
 * digits and hyphens.
 */
using CommunityToolkit.Mvvm.Messaging;
using PDFConverter.Helper;
using PDFConverter.MessengerArgs;
using PDFConverter.Tool;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Views
{
    /// <summary>
    /// PDFConverterUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PDFConverterUserControl : UserControl
    {
        public PDFConverterUserControl()
        {
            InitializeComponent();
        }



        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listbox = TreeHelper.FindParent<ListBox>(sender as Grid) as ListBox;
            // Casting sender to Grid throws if the handler is attached to any other element.
            ListBoxItem myListBoxItem = (ListBoxItem)(listbox.ItemContainerGenerator.ContainerFromItem(((Grid)sender).DataContext));
            if (myListBoxItem != null)
            {
                var msgg = WeakReferenceMessenger.Default.Send(new ItemFileDeletePDFArgs(myListBoxItem.Content));
            }
        }

        private void SelectPageToConvertTb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The box is cleared only when it holds the exact placeholder, so a range already
            // typed survives later clicks.
            if (textBox.Text.Equals("全部"))
            {
                textBox.Text = null;
            }
        }

        private void SelectPageToConvertTb_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void TxtPointPageIndex_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //检测用户输入文本框的合法性，不允许一切非法字符
            Regex re = new Regex("[^0-9-]+");
            // Unlike the watermark box, commas are rejected here, so typing allows only digits and
            // hyphens.
            if (re.IsMatch(e.Text))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }
    }
}
