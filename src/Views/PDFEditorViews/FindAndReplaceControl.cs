/*
 * Find-and-replace panel that loads its layout and scrolls its list box so each newly selected
 * item is visible.
 */
namespace PDFConverter.Views.PDFEditorViews;

public class FindAndReplaceControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
    private bool _contentLoaded;

    public FindAndReplaceControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only the first added item is scrolled to, so if several items are selected at once just that
    /// one is brought into view. A change that only removes items has an empty AddedItems and
    /// scrolls nothing.
    /// </summary>
    private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        var box = sender as System.Windows.Controls.ListBox;
        if (box != null && e.AddedItems.Count > 0)
        {
            box.ScrollIntoView(e.AddedItems[0]);
        }
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
        if (this._contentLoaded == true) return;
        this._contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/PDFConverter;V5.16.21.0;component/views/pdfeditorviews/findandreplacecontrol.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            // The list box is not kept in a field; only its SelectionChanged event is wired.
            case 1:
                ((System.Windows.Controls.ListBox)target).SelectionChanged += this.ListBox_SelectionChanged;
                return;
            default:
                this._contentLoaded = true;
                return;
        }
    }
}
