/*
 * Editing toolbar with mode buttons and check boxes that pair with color pickers for underline,
 * highlight and font color. Picker results go to the view model found in DataContext. A confirmed
 * font color sets its area font color, and a confirmed highlight color is passed to
 * SelectedTextHighlight, while an underline pick only clears its toggle. Each wired picker handler
 * ends by unchecking its paired check box, whether the pick was confirmed or canceled.
 */
namespace PDFConverter.Views.PDFEditorViews;

public class NewEditFunctionControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
    internal NewEditFunctionControl userControl;
    internal System.Windows.Controls.RadioButton textEditBtn;
    internal System.Windows.Controls.RadioButton drawEditBtn;
    internal System.Windows.Controls.Primitives.ToggleButton signBtn;
    internal System.Windows.Controls.CheckBox pageEditingBtn;
    internal System.Windows.Controls.CheckBox underlineBtn;
    internal HandyControl.Controls.ColorPicker underlineColorPicker;
    /// <summary>
    /// No handler here touches this box; the highlight picker's handlers clear highlightBtn, not
    /// this one.
    /// </summary>
    internal System.Windows.Controls.CheckBox highlight;
    internal HandyControl.Controls.ColorPicker highlightColorPicker;
    internal System.Windows.Controls.CheckBox fontColorBtn;
    internal PDFConverter.Controls.HcColorPickerEx fontColorPicker;
    internal System.Windows.Controls.CheckBox highlightBtn;
    internal System.Windows.Controls.CheckBox watermarkBtn;
    private bool _contentLoaded;

    public NewEditFunctionControl()
    {
        this.InitializeComponent();
    }
    /// <summary>
    /// Null when DataContext is unset or of another type. The font-color and highlight confirm
    /// handlers dereference it, so they need the editor view model in place.
    /// </summary>
    public PDFConverter.ViewModels.PDFDoc.PdfDocumentEditorViewModel Vm => DataContext as PDFConverter.ViewModels.PDFDoc.PdfDocumentEditorViewModel;

    /// <summary>
    /// Confirming an underline color only clears the toggle; the color in e is not read.
    /// </summary>
    private void underlineColorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<System.Windows.Media.Color> e)
    {
        underlineBtn.IsChecked = false;
    }

    private void underlineColorPicker_Canceled(object sender, System.EventArgs e)
    {
        underlineBtn.IsChecked = false;
    }

    private void fontColorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<System.Windows.Media.Color> e)
    {
        // Passes the picker's SelectedBrush rather than the Color carried in e.
        Vm.AreaEditFontColorWithUpdate = fontColorPicker.SelectedBrush;
        fontColorBtn.IsChecked = false;
    }
    private void fontColorPicker_Canceled(object sender, System.EventArgs e)
    {
        fontColorBtn.IsChecked = false;
    }
    private void highlightColorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<System.Windows.Media.Color> e)
    {
        // The highlight is applied before the toggle is cleared, using the picker's brush rather
        // than e's Color.
        Vm.SelectedTextHighlight(highlightColorPicker.SelectedBrush);
        highlightBtn.IsChecked = false;
    }
    private void highlightColorPicker_Canceled(object sender, System.EventArgs e)
    {
        highlightBtn.IsChecked = false;
    }


    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
        if (this._contentLoaded == true) return;
        this._contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/PDFConverter;V5.16.21.0;component/views/pdfeditorviews/neweditfunctioncontrol.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocator);
    }

    /// <summary>
    /// Builds a delegate of the requested type, bound to this instance, for the method named by the
    /// handler string.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            // Id 1 is this control's own root.
            case 1:
                userControl = (NewEditFunctionControl)target;
                return;
            case 2:
                textEditBtn = (System.Windows.Controls.RadioButton)target;
                return;
            case 3:
                drawEditBtn = (System.Windows.Controls.RadioButton)target;
                return;
            case 4:
                signBtn = (System.Windows.Controls.Primitives.ToggleButton)target;
                return;
            case 5:
                pageEditingBtn = (System.Windows.Controls.CheckBox)target;
                return;
            case 6:
                underlineBtn = (System.Windows.Controls.CheckBox)target;
                return;
            // The pickers at ids 7 and 9 are stored and get both their Canceled and Confirmed
            // handlers here.
            case 7:
                underlineColorPicker = (HandyControl.Controls.ColorPicker)target;
                underlineColorPicker.Canceled += this.underlineColorPicker_Canceled;
                underlineColorPicker.Confirmed += this.underlineColorPicker_Confirmed;
                return;
            case 8:
                highlight = (System.Windows.Controls.CheckBox)target;
                return;
            case 9:
                highlightColorPicker = (HandyControl.Controls.ColorPicker)target;
                highlightColorPicker.Canceled += this.highlightColorPicker_Canceled;
                highlightColorPicker.Confirmed += this.highlightColorPicker_Confirmed;
                return;
            case 10:
                fontColorBtn = (System.Windows.Controls.CheckBox)target;
                return;
            case 11:
                // Only the reference is stored for the font-color picker; this method attaches
                // none of its handlers.
                fontColorPicker = (PDFConverter.Controls.HcColorPickerEx)target;
                return;
            case 12:
                highlightBtn = (System.Windows.Controls.CheckBox)target;
                return;
            case 13:
                watermarkBtn = (System.Windows.Controls.CheckBox)target;
                return;
            // Any unknown id only sets the loaded flag.
            default:
                this._contentLoaded = true;
                return;
        }
    }
}
