/*
 * Code-behind for the PDF actions list. Clicking the delete icon inside an item finds the
 * enclosing ListBox and maps the clicked Grid's data item back to its ListBoxItem. It then sends
 * that item's content in a delete message through the weak-reference messenger, so whichever
 * receiver handles it can remove the file.
 */
using CommunityToolkit.Mvvm.Messaging;
using PDFConverter.Helper;
using PDFConverter.MessengerArgs;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfActionsUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PdfActionsUserControl : UserControl
    {
        public PdfActionsUserControl()
        {
            InitializeComponent();
        }

        private void Path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listbox = TreeHelper.FindParent<ListBox>(sender as Grid) as ListBox;
            // ContainerFromItem yields null when no container exists for the item, and in that
            // case no message is sent.
            ListBoxItem myListBoxItem = (ListBoxItem)(listbox.ItemContainerGenerator.ContainerFromItem(((Grid)sender).DataContext));
            if (myListBoxItem != null)
            {
                var msgg = WeakReferenceMessenger.Default.Send(new ItemFileDeletePDFArgs(myListBoxItem.Content));
            }
        }

    }
}
