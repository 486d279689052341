namespace PDFConverter.Views.PDFEditorViews;

/// <summary>
/// Home page view with no code-behind logic. Everything is declared in its XAML.
/// </summary>
public class HomePageUserControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
    private bool _contentLoaded;

    public HomePageUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
        if (this._contentLoaded == true) return;
        this._contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/PDFConverter;V5.16.21.0;component/views/pdfeditorviews/homepageusercontrol.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocator);
    }

    /// <summary>
    /// Nothing is connected by id, so any call only marks the content as loaded.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) => this._contentLoaded = true;
}
