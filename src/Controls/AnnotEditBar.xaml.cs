/*
 * Edit bar for one annotation. Clicking a color swatch, confirming the color picker or pressing
 * delete each raises Confirmed with the stored PageIndex and AnnotIndex plus the current line
 * settings, and cancelling the picker raises Canceled. LineType, ShowLineType and SelectedBrush
 * notify bindings through a shared SetValue helper. The host must set PageIndex and AnnotIndex
 * before the user acts, because each event copies whatever those properties hold at that moment.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PDFConverter.Enums;
using Color = System.Windows.Media.Color;

namespace PDFConverter.Controls;

public partial class AnnotEditBar : UserControl, INotifyPropertyChanged
{
    #region Field

    private Lines _lineType;

    private bool _showLineType;

    private SolidColorBrush? _selectedBrush;

    #endregion

    #region Event

    public event EventHandler? Canceled;

    public event EventHandler<AnnotDataEventArgs>? Confirmed;

    #endregion

    #region bind Property

    /// <summary>
    /// Current Line Type
    /// </summary>
    public Lines LineType
    {
        get => _lineType;
        set => SetValue(ref _lineType, value);
    }

    /// <summary>
    /// 显示线条类型
    /// </summary>
    public bool ShowLineType
    {
        get => _showLineType;
        set => SetValue(ref _showLineType, value);
    }

    #endregion

    #region Property

    public int PageIndex { get; set; }

    public int AnnotIndex { get; set; }

    public SolidColorBrush? SelectedBrush
    {
        get => _selectedBrush;
        set => SetValue(ref _selectedBrush, value);
    }

    #endregion

    #region Constructor

    public AnnotEditBar()
    {
        InitializeComponent();
    }

    #endregion

    #region Method
    
    /// <summary>
    /// Assigns the value and always raises PropertyChanged, even when it is unchanged;
    /// CallerMemberName fills in the calling property's name.
    /// </summary>
    private void SetValue<T>(ref T property, T value, [CallerMemberName] string? callMember = "")
    {
        property = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(callMember));
    }

    #endregion

    #region Event

    public event PropertyChangedEventHandler? PropertyChanged;


    #endregion

    private void SetAnnotColor_Click(object sender, RoutedEventArgs e)
    {
        // The swatch color is read from the Background of the Border that forms the button's
        // content; any other layout yields null and the click is ignored.
        var brush = ((sender as Button)?.Content as Border)?.Background as SolidColorBrush;
        var color = brush?.Color;
        if (color == null) return;
        // Stores a new brush, so the delete path later reports the last swatch color chosen.
        SelectedBrush = new SolidColorBrush((Color)color);
        Confirmed?.Invoke(this, new AnnotDataEventArgs(PageIndex, AnnotIndex, (Color)color, ShowLineType, LineType));
    }

    private void colorPicker_Canceled(object sender, EventArgs e)
    {
        Canceled?.Invoke(this, EventArgs.Empty);
    }

    private void colorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<Color> e)
    {
        var picker = sender as HandyControl.Controls.ColorPicker;
        Confirmed?.Invoke(this,
            new AnnotDataEventArgs(PageIndex, AnnotIndex, picker.SelectedBrush.Color, ShowLineType, LineType));
    }

    private void pdftextEditBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
    }

    private void pdftextEditBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Unchecks the picker toggle when the bar hides, so it does not stay checked when the bar
        // is shown again.
        if (!IsVisible)
        {
            colorPickerBtn.IsChecked = false;
        }
    }

    private void DeleteAnnot_Click(object sender, RoutedEventArgs e)
    {
        // Sends the "delete" command together with the color currently held in SelectedBrush.
        Confirmed?.Invoke(this,
            new AnnotDataEventArgs(PageIndex, AnnotIndex, SelectedBrush.Color, ShowLineType, LineType, "delete"));
    }
}
