/*
 * Editor page view whose constructor only loads its declared layout.
 */
namespace PDFConverter.Views.PDFEditorViews;

public partial class EditorPageUserControl : System.Windows.Controls.UserControl
{
    public EditorPageUserControl()
    {
        InitializeComponent();
    }
}
