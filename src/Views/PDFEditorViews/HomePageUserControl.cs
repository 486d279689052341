/*
 * Home page view whose constructor only loads its declared layout.
 */
namespace PDFConverter.Views.PDFEditorViews;

public partial class HomePageUserControl : System.Windows.Controls.UserControl
{
    public HomePageUserControl()
    {
        InitializeComponent();
    }
}
