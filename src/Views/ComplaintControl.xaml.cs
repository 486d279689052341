/*
 * Code-behind for a complaint user control whose constructor only loads its XAML. All other
 * behaviour comes from the markup and what it binds to.
 */
using Torlavex.AppBase;
using PDFConverter.ViewModels;
using HandyControl.Controls;
using HandyControl.Data;
using HandyControl.Tools;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using PDFConverter.Helper;
using CommunityToolkit.Mvvm.Messaging;
using PDFConverter.MessengerArgs;
using PDFConverter.Models.UploadDataModel;
using System.Windows.Threading;
using System.Windows.Forms;


namespace PDFConverter.Views
{
    /// <summary>
    /// ComplaintControl.xaml 的交互逻辑
    /// </summary>
    public partial class ComplaintControl : System.Windows.Controls.UserControl
    {
        public ComplaintControl()
        {
            // InitializeComponent builds the XAML elements and must run before any named element
            // is used.
            InitializeComponent();
        }

    }
}
