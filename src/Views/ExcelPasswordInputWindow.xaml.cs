/*
 * Code-behind for the Excel password input window; it only loads its XAML, so input handling comes
 * from the markup and its bindings.
 */
using Torlavex.AppBase;
using HandyControl.Controls;
using HandyControl.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PDFConverter.Views
{
    /// <summary>
    /// ExcelPasswordInputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExcelPasswordInputWindow : System.Windows.Window
    {
        public ExcelPasswordInputWindow()
        {
            InitializeComponent();
        }
    }
}
