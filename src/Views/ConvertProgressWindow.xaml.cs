/*
 * Code-behind for a conversion progress window that the user can move by holding the left mouse
 * button while moving over a grid.
 */
using Torlavex.AppBase;
using HandyControl.Controls;
using System.Windows;
using System.Windows.Input;
using HandyControl.Data;
using PDFConverter.MessengerArgs;
using CommunityToolkit.Mvvm.Messaging;

namespace PDFConverter.Views
{
    /// <summary>
    /// ConvertProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertProgressWindow : System.Windows.Window
    {
        public ConvertProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 鼠标拖动
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove throws InvalidOperationException when the left button is not down by
                // the time it runs. The empty catch drops that exception and any other, so a
                // failed drag attempt does nothing.
                try
                {
                    DragMove();
                }
                catch { }
            }
        }
    }
}
