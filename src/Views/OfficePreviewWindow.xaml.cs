/*
 * Code-behind for a preview window for one conversion task. It gives the window a view model built
 * from itself and the task, and runs that model's loaded command once the window has loaded. It
 * centres itself over the main window and hides the copy and print buttons of the document viewer.
 */
using DrawTools.Utils;
using PDFConverter.Models;
using PDFConverter.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// OfficePreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OfficePreviewWindow : Window
    {
        public OfficePreviewWindow(ConvertTaskModel convertTaskModel)
        {
            this.InitializeComponent();
            this.DataContext = new OfficePreviewViewModel(this, convertTaskModel);
            Loaded += (sender, e) => (DataContext as OfficePreviewViewModel)?.LoadedCommand.Execute(null);


            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            

            // Those buttons belong to the viewer's template, so they can only be found after the
            // viewer has loaded and built its visual tree.
            documentViewer.Loaded += (sender, e) =>
            {
                HidePrintButton(documentViewer);
            };

        }



        private void HidePrintButton(DocumentViewer docViewer)
        {

            var copyButton = TreeHelper.FindChild<Button>(documentViewer, "CopyButton");
            copyButton.Visibility = System.Windows.Visibility.Collapsed;
            var printButton = TreeHelper.FindChild<Button>(documentViewer, "PrintButton");
            printButton.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
