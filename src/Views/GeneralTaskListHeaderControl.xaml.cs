/*
 * Code-behind for the header of a general task list; the constructor only builds the XAML content,
 * and any interaction comes from the markup.
 */
using Torlavex.AppBase;
using Torlavex.App;
using CommunityToolkit.Mvvm.Messaging;
using PDFConverter.Helper;
using PDFConverter.MessengerArgs;
using PDFConverter.Models;
using PDFConverter.View;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// GeneralTaskListHeaderControl.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralTaskListHeaderControl : UserControl
    {
        public GeneralTaskListHeaderControl()
        {
            InitializeComponent();
        }
    }
}
