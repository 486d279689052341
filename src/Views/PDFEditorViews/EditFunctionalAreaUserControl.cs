/*
 * Hosts a font-color picker and a background-color picker for an edit area, each paired with a
 * check box. Connect stores the named elements and attaches the same pair of handlers to both
 * color pickers. Confirming or canceling either picker therefore unchecks both check boxes. The
 * picked color is not read here; only the check box state changes.
 */
namespace PDFConverter.Views.PDFEditorViews;

public class EditFunctionalAreaUserControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
    /// <summary>
    /// Id 1 resolves to this control's own root element.
    /// </summary>
    internal EditFunctionalAreaUserControl editFunctionalAreaUserControl;
    internal System.Windows.Controls.CheckBox FontColorSelectCheckBox;
    internal System.Windows.Controls.Primitives.Popup FontColorSelectPopup;
    internal System.Windows.Controls.CheckBox BGSelcctBtn;
    internal HandyControl.Controls.ColorPicker BGColorPicker;
    private bool _contentLoaded;

    public EditFunctionalAreaUserControl()
    {
        InitializeComponent();
    }

    private void Popup_Opened(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Both pickers share this handler, so it makes no difference which one raised the event: both
    /// toggles are cleared.
    /// </summary>
    private void ColorPicker_Canceled(object sender, System.EventArgs e)
    {
        FontColorSelectCheckBox.IsChecked = false;
        BGSelcctBtn.IsChecked = false;
    }

    /// <summary>
    /// Both pickers share this handler too; e carries the chosen color but it is not read, so a
    /// confirm has the same effect here as a cancel.
    /// </summary>
    private void ColorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<System.Windows.Media.Color> e)
    {
        FontColorSelectCheckBox.IsChecked = false;
        BGSelcctBtn.IsChecked = false;

    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
        if (this._contentLoaded == true) return;
        this._contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/PDFConverter;V5.16.21.0;component/views/pdfeditorviews/editfunctionalareausercontrol.xaml", System.UriKind.Relative);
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
            case 1:
                editFunctionalAreaUserControl = (EditFunctionalAreaUserControl)target;
                return;
            case 2:
                FontColorSelectCheckBox = (System.Windows.Controls.CheckBox)target;
                return;
            case 3:
                FontColorSelectPopup = (System.Windows.Controls.Primitives.Popup)target;
                return;
            // This first picker gets its handlers but is not kept in a field, so code-behind
            // cannot reach it later; the picker at id 6 is both stored and wired.
            case 4:
                ((HandyControl.Controls.ColorPicker)target).Canceled += this.ColorPicker_Canceled;
                ((HandyControl.Controls.ColorPicker)target).Confirmed += this.ColorPicker_Confirmed;
                return;
            case 5:
                BGSelcctBtn = (System.Windows.Controls.CheckBox)target;
                return;
            case 6:
                BGColorPicker = (HandyControl.Controls.ColorPicker)target;
                BGColorPicker.Canceled += this.ColorPicker_Canceled;
                BGColorPicker.Confirmed += this.ColorPicker_Confirmed;
                return;
            // Any unknown id falls through to setting the loaded flag.
            default:
                this._contentLoaded = true;
                return;
        }
    }
}
