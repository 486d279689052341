/*
 * Color-picker panel for one annotation. It reports a confirmed color through Confirmed, tagged
 * with PageIndex, AnnotIndex and the line settings, and forwards a cancel as Canceled. It keeps no
 * brush field of its own: SelectedColor reads and writes the picker's brush directly.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PDFConverter.Enums;
using Color = System.Windows.Media.Color;

namespace PDFConverter.Controls;

public partial class AnnotEditControl : UserControl, INotifyPropertyChanged
{
    #region Field

    private Lines _lineType;

    private bool _showLineType;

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

    public Color SelectedColor
    {
        // Falls back to yellow while the picker has no brush.
        get => colorPicker.SelectedBrush?.Color ?? Colors.Yellow;
        // Wraps the color in a new brush on the picker, so setting this before the control is
        // shown presets the picker.
        set => colorPicker.SelectedBrush = new SolidColorBrush(value);
    }

    #endregion

    #region Constructor

    public AnnotEditControl()
    {
        InitializeComponent();
    }

    #endregion

    #region Method
    
    /// <summary>
    /// Raises PropertyChanged on every assignment, using the calling property's name.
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

    private void colorPicker_Canceled(object sender, EventArgs e)
    {
        Canceled?.Invoke(this, EventArgs.Empty);
    }

    private void colorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<Color> e)
    {
        // Takes the color from the picker's brush rather than from the event argument.
        Confirmed?.Invoke(this,
            new AnnotDataEventArgs(PageIndex, AnnotIndex, colorPicker.SelectedBrush.Color, ShowLineType, LineType));
    }

    private void pdftextEditBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
    }
}
