/*
 * Agreement view whose clickable text passes the VIP agreement address from the app's legal info
 * to Process.Start.
 */
namespace PDFConverter.Views.ToolView;

public class VipAgreementView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
    internal VipAgreementView vipAgre;
    private bool _contentLoaded;

    public VipAgreementView()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Attached to the tunneling preview mouse-down, so it runs before elements inside the
    /// TextBlock handle the click. The address is read at click time, so any change to the legal
    /// info applies on the next click.
    /// </summary>
    private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        System.Diagnostics.Process.Start(Torlavex.AppBase.AppManager.Current.LegalInfo.VipAgreementUrl);
    }
    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
        if (this._contentLoaded == true) return;
        this._contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/PDFConverter;V5.16.21.0;component/views/toolview/vipagreementview.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                // Id 1 is this control's own root; id 2 wires the text's handler without keeping a
                // reference to the TextBlock.
                vipAgre = (VipAgreementView)target;
                return;
            case 2:
                ((System.Windows.Controls.TextBlock)target).PreviewMouseLeftButtonDown += this.TextBlock_MouseLeftButtonDown;
                return;
            default:
                this._contentLoaded = true;
                return;
        }
    }
}
