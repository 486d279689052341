/*
 * Code-behind for the feedback window, which loads its XAML and makes the application's main
 * window its owner.
 */
using CommunityToolkit.Mvvm.Messaging;
using Torlavex.AppBase;
using PDFConverter.Helper;
using PDFConverter.ViewModels;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// FeedBackControl.xaml 的交互逻辑
    /// </summary>
    public partial class FeedBackControl : System.Windows.Window
    {   
        public FeedBackControl()
        {
            InitializeComponent();
            // An owned window stays above its owner and is minimized and closed along with it;
            // this needs MainWindow to be set already.
            Owner = Application.Current.MainWindow;
        }
    }
}
