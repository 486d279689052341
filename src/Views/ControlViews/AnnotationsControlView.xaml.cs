/*
 * Code-behind for an annotation text view that exposes its inner currentText element's text, caret
 * position, font size and font family as plain properties, so callers never touch the inner
 * element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace PDFConverter.Views.ControlViews;

public partial class AnnotationsControlView
{
    public AnnotationsControlView()
    {
        InitializeComponent();
    }

    public string Text
    {
        get => currentText.Text;
        set => currentText.Text = value;
    }

    /// <summary>
    /// Caret index inside currentText; setting it moves the caret within the existing text rather
    /// than changing the text.
    /// </summary>
    public int SelectionStart
    {
        get => currentText.SelectionStart;
        set => currentText.SelectionStart = value;
    }

    public double FontSize
    {
        get => currentText.FontSize;
        set => currentText.FontSize = value;
    }

    public FontFamily FontFamily
    {
        get => currentText.FontFamily;
        set => currentText.FontFamily = value;
    }
}
