/*
 * Window offering VIP products through a type tab control, a product list and two radio buttons. A
 * VIPSEMProductsViewModel created in the constructor serves as its data context.
 */
namespace PDFConverter.Views.SEM;

public class VIPSEMProductsWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
{
    internal System.Windows.Controls.TabControl VipTypeTabCon;
    internal System.Windows.Controls.ListBox productsListbox;
    internal System.Windows.Controls.Grid payGrid;
    internal System.Windows.Controls.RadioButton wechatPayBtn;
    internal System.Windows.Controls.RadioButton aliPayBtn;
    internal System.Windows.Controls.Border OneToOneServerBorder;
    /// <summary>
    /// Set on the first load, so a repeated InitializeComponent call returns without loading the
    /// layout again.
    /// </summary>
    private bool _contentLoaded;

    public VIPSEMProductsWindow()
    {
        InitializeComponent();
        // The view model is assigned after the layout load, and each window gets its own new
        // instance.
        this.DataContext = new PDFConverter.ViewModels.VIPSEMProductsViewModel();
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
        if (this._contentLoaded == true) return;
        this._contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/PDFConverter;V5.16.21.0;component/views/sem/vipsemproductswindow.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        // Ids 1 to 6 only store element references, and this window's code attaches no event
        // handler. Any other id just sets the loaded flag.
        switch (connectionId)
        {
            case 1:
                VipTypeTabCon = (System.Windows.Controls.TabControl)target;
                return;
            case 2:
                productsListbox = (System.Windows.Controls.ListBox)target;
                return;
            case 3:
                payGrid = (System.Windows.Controls.Grid)target;
                return;
            case 4:
                wechatPayBtn = (System.Windows.Controls.RadioButton)target;
                return;
            case 5:
                aliPayBtn = (System.Windows.Controls.RadioButton)target;
                return;
            case 6:
                OneToOneServerBorder = (System.Windows.Controls.Border)target;
                return;
            default:
                this._contentLoaded = true;
                return;
        }
    }
}
