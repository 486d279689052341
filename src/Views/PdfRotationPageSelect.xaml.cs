/*
 * Modal dialog for choosing page rotations for a conversion task. A PdfRotationPageSelectViewModel
 * built from the task supplies the page list, and item loads are forwarded to its command. OK and
 * Cancel set DialogResult, after which GetRotationList reads each page's angle.
 */
using HandyControl.Controls;
using PDFConverter.Models;
using PDFConverter.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfRotationPageSelect.xaml 的交互逻辑
    /// </summary>
    public partial class PdfRotationPageSelect : BlurWindow
    {
        private PdfRotationPageSelectViewModel pdfRotationPageSelectViewModel;

        public PdfRotationPageSelect(ConvertTaskModel convertTask)
        {
            InitializeComponent();

            pdfRotationPageSelectViewModel = new PdfRotationPageSelectViewModel(convertTask);

            DataContext = pdfRotationPageSelectViewModel;
        }

        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem listbox = sender as ListBoxItem;
            pdfRotationPageSelectViewModel?.ListBoxItemloadedCommand.Execute(listbox);
        }

        private void ListBoxItem_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        internal List<int> GetRotationList()
        {
            // Returns one angle per page in list order, reduced modulo 360, e.g. 450 becomes 90
            // and 360 becomes 0; the C# remainder keeps the sign, so -90 stays -90.
            var rotateList = new List<int>();
            foreach (var item in pdfRotationPageSelectViewModel.PdfPageInfos)
            {
                rotateList.Add(item.RotateAngle % 360);
            }
            return rotateList;
        }

        private void BlurWindow_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // Renders this window in software only.
            hwndSource.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }
    }
}
