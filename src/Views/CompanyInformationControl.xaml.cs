/*
 * Code-behind for an information panel. The constructor hides the default-open-method element on
 * the HongBao and Amazon platforms. One button opens a link built from its own properties, seven
 * clicks on the version text reveal the channel text, and another button opens the AI customer
 * service window over the main window.
 */
using Torlavex.AppBase;
using Torlavex.Models.App;
using PDFConverter.Helper;
using PDFConverter.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Views
{
    /// <summary>
    /// CompanyInformationControl.xaml 的交互逻辑
    /// </summary>
    public partial class CompanyInformationControl : System.Windows.Controls.UserControl
    {
        private int ClickCount = 0;
        public CompanyInformationControl()
        {
            InitializeComponent();
            if(ApplicationInformation.Platform == PublishPlatform.HongBao || ApplicationInformation.Platform == PublishPlatform.Amazon)
            {
                DefaultOpenMethod.Visibility = Visibility.Hidden;
            }
           
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The link is the button's Tag followed directly by its Content, with no separator, so
            // Tag "A" and Content "B" give "AB".
            ViewModelLocator.Instance.LinkService.Link($"{btn.Tag}{btn.Content}");
        }

        private void versionTb_MouseDown(object sender, MouseButtonEventArgs e)
        {
             ClickCount++;
            // ClickCount is never reset, so from the seventh click on, every click leaves the
            // channel text visible.
            if(ClickCount>=7)
            {
                channelTb.Visibility = Visibility.Visible;
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Window win = Application.Current?.MainWindow;
            // MainWindow can be null, and the customer service window is only opened when one
            // exists to attach to.
            if (win != null)
            {
                AppManager.Current.OpenAiCustomerServiceWindow(win);
            }
        }
    }
}
