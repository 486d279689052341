/*
 * Code-behind for the full-text translation window, which provides its own minimize,
 * maximize/restore and close buttons. Each button either sets WindowState or calls Close.
 */
using CommunityToolkit.Mvvm.Input;
using Torlavex.Analysis;
using Torlavex.AppBase;
using Torlavex.AppBase.AITool.Models;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using PDFConverter.Controls;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.ViewModels;
using HandyControl.Controls;
using HandyControl.Data;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Net.NetworkInformation;
using System.Security;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace PDFConverter.Views
{
    /// <summary>
    /// FullTextTranslateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FullTextTranslateWindow : System.Windows.Window
    {
        public FullTextTranslateWindow()
        {
            InitializeComponent();            
        }

        //内部最小化按钮
        private void MinButton_Click(object sender, RoutedEventArgs e)
        {
            // Minimizing keeps the window and its content alive; only WindowState changes.
            WindowState = WindowState.Minimized;
        }

        //内部最大化按钮
        private void NormalButton_Click(object sender, RoutedEventArgs e)
        {
            // Works as a toggle: Normal becomes Maximized, and Maximized or any other state goes
            // back to Normal.
            if (WindowState == WindowState.Normal)
                WindowState = WindowState.Maximized;
            else
                WindowState = WindowState.Normal;
        }

        //内部关闭按钮
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closing, which a handler can cancel, and then Closed.
            Close();
        }
    }
}
