/*
 * Code-behind for the chat view. It forwards mouse-wheel turns over message content to the chat
 * list's own scroll viewer. It turns Shift+Enter in the input box into a line break. When the
 * control loads, it flips the view model's scroll-to-bottom flag.
 */
using MdXaml;
using PDFConverter.ViewModel.AI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PDFConverter.Views.AIViews
{
    /// <summary>
    /// AIChatUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class AIChatUserControl : UserControl
    {
        public AIChatUserControl()
        {
            this.InitializeComponent();
        }


        //获取可视化树子对象方法
        public T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            // This is a depth-first search. Each child is tested before its own subtree, so the
            // first match in visual-tree order is returned, and null is returned when nothing
            // matches.
            if (depObj == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 聊天框ScrollView对象
        /// </summary>
        ScrollViewer _chatListBoxScrollViewer = null;
        private void MarkdownScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The tree is searched only on the first wheel event, and later events reuse the
            // cached viewer.
            if (_chatListBoxScrollViewer == null)
            {
                _chatListBoxScrollViewer = GetChildOfType<ScrollViewer>(chatListBox);
            }
            // A negative Delta means the wheel turned toward the user, so the list scrolls down.
            // Each event moves exactly one line, whatever the size of Delta.
            if (e.Delta < 0)
            {
                _chatListBoxScrollViewer.LineDown();
            }
            else
            {
                _chatListBoxScrollViewer.LineUp();
            }
        }
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var txt = sender as TextBox;
            int startPos = txt.SelectionStart;
            // Only Shift+Enter is handled here; plain Enter is left unhandled for other handlers.
            if (e.Key == Key.Return)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // Marking the event handled stops the TextBox's own Enter processing. The
                    // newline is inserted at the caret and the caret is moved past it; for
                    // example, a caret at 5 moves to 7 with the two-character Windows newline.
                    e.Handled = true;
                    //操作实现换行
                    txt.Text = txt.Text.Insert(startPos, Environment.NewLine);
                    //确保换行后光标正确
                    txt.SelectionStart = startPos + Environment.NewLine.Length;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Flipping the flag instead of assigning true ensures its value changes on every load,
            // whatever it held before.
            vm.ScrollToChatBottom = !vm.ScrollToChatBottom;
        }
    }
}
