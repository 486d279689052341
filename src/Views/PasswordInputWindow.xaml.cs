/*
 * Code-behind for a password prompt whose only logic moves keyboard focus to the password box.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PDFConverter.Views
{
    /// <summary>
    /// PasswordInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordInputWindow : Window
    {
        public PasswordInputWindow()
        {
            InitializeComponent();
            // Focus is queued at Background priority so it runs after the window has been shown
            // and laid out, not during construction.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
            {
                Keyboard.Focus(passwordTb);
            }));
        }
    }
}
