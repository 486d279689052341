/*
 * Code-behind for the page rotation user control, whose constructor only loads the XAML layout; it
 * declares no handlers, fields or state of its own.
 */
using PDFConverter.ViewModels;
using System.Windows.Controls;
using TextBox = System.Windows.Controls.TextBox;

namespace PDFConverter.Views
{
    /// <summary>
    /// PdfRotationUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PdfRotationUserControl : UserControl
    {
        public PdfRotationUserControl()
        {
            InitializeComponent();
        }
    }
}
