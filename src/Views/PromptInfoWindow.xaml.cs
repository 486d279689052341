/*
 * Prompt window that shows a message passed to its constructor and closes from either the close
 * element or the OK button.
 */
using System.Windows;
using System.Windows.Input;

namespace PDFConverter.Views
{
    /// <summary>
    /// PromptInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PromptInfoWindow : Window
    {
        /// <summary>
        /// Leaves the message text as defined in the XAML.
        /// </summary>
        public PromptInfoWindow()
        {
            InitializeComponent();
        }

        public PromptInfoWindow(string info)
        {
            InitializeComponent();
            TbPromptInfo.Text = info;
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
