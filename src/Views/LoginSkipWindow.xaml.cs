/*
 * Code-behind for a dialog that offers a login: one button starts the shared account's login and
 * reports a click event while no user is set, and both buttons close the window.
 */
using Torlavex.AppBase;
using System.Windows;

namespace PDFConverter.Views
{
    /// <summary>
    /// LoginSkipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginSkipWindow : Window
    {
        public LoginSkipWindow()
        {
            InitializeComponent();
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            // LoginAsync is not awaited, so the User check below reads the account state at the
            // moment of the call.
            AppManager.Current.Account.LoginAsync();
            if (AppManager.Current.Account.User == null)
            {
                LimitToast.BelviLixAnalyTool.LoginStatueReport("点击登录", "0");
            }

            this.Close();
        }
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
