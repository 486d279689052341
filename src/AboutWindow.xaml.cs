/*
 * Shows the About dialog; clicking its website link asks the shell to open a fixed web address,
 * and any failure to launch is ignored.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace PDFConverter
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void WebsiteLink_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // UseShellExecute is needed for a URL, so that the operating system passes it to
                // the default browser instead of treating it as a program.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://www.pdftools.example",
                    UseShellExecute = true
                });
            }
            catch { }
        }
    }
}
