/*
 * Code-behind for the full-text translation settings window, giving its own title-bar buttons
 * minimize and close behaviour.
 */
using CommunityToolkit.Mvvm.Input;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.ViewModels;
using HandyControl.Controls;
using HandyControl.Data;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// FullTextTranslateSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FullTextTranslateSettingWindow : System.Windows.Window
    {
        public FullTextTranslateSettingWindow()
        {
            InitializeComponent();
        }

        //内部最小化按钮
        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the state changes; the window stays open and keeps its content.
            WindowState = WindowState.Minimized;
        }

        //内部关闭按钮
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // If the window was opened with ShowDialog, that call returns to its caller once Close
            // finishes.
            Close();
        }
    }
}
