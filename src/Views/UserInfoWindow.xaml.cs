/*
 * Code-behind for the user info window, whose constructor only loads the XAML layout; it adds no
 * handlers, fields or logic of its own.
 */
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.Services;
using PDFConverter.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.Server;
using System.Security.Policy;
using Torlavex.UI.Common;


namespace PDFConverter.Views
{
    /// <summary>
    /// UserInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoWindow
    {
        public UserInfoWindow()
        {
            InitializeComponent();
        }
    }
}
