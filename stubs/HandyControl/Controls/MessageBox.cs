// Stand-in for HandyControl's MessageBox: shows the plain WPF message box over the active window.
using System.Windows;
using HandyControl.Tools;

namespace HandyControl.Controls
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            var owner = WindowHelper.GetActiveWindow();
            return owner != null
                ? System.Windows.MessageBox.Show(owner, messageBoxText, caption ?? string.Empty, button, icon)
                : System.Windows.MessageBox.Show(messageBoxText, caption ?? string.Empty, button, icon);
        }

        public static MessageBoxResult Error(string messageBoxText, string caption) =>
            Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Error);

        public static MessageBoxResult Info(string messageBoxText, string caption) =>
            Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Information);
    }
}
