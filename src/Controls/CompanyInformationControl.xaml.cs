/*
 * Panel whose bindings read from a new ProductService and whose buttons open links built from
 * their own Tag and Content.
 */
using System.Windows;
using System.Windows.Controls;
using PDFConverter.Helper;

namespace PDFConverter.Controls
{
    /// <summary>
    /// CompanyInformationControl.xaml 的交互逻辑
    /// </summary>
    public partial class CompanyInformationControl : UserControl
    {
        public CompanyInformationControl()
        {
            InitializeComponent();
            DataContext = new PDFConverter.Helper.ProductService();

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag and Content are joined with no separator; a null Tag adds nothing to the string.
            new LinkService().Link($"{btn.Tag}{btn.Content}");
        }
    }
}
