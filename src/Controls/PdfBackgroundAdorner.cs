using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PDFConverter.Controls;

/// <summary>
/// Paints the chosen background colour over the editor (eye-care tint). It never takes the mouse,
/// so the editor below stays usable; removing it from the adorner layer restores the look.
/// </summary>
public class PdfBackgroundAdorner : Adorner
{
    private readonly Brush _brush;

    public PdfBackgroundAdorner(UIElement adornedElement, Brush brush) : base(adornedElement)
    {
        _brush = brush;
        IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        drawingContext.DrawRectangle(_brush, null, new Rect(AdornedElement.RenderSize));
    }
}
