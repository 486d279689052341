/*
 * Adorner that displays a live copy of the adorned element. The constructor fills one
 * DrawingVisual with a VisualBrush of that element. The visual-children overrides expose that
 * single visual to WPF, and measuring reports the element's RenderSize.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PDFConverter.Controls
{
    public class DragTitleAdorner : Adorner
    {
        VisualCollection visualChildren;

        public DragTitleAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            visualChildren = new VisualCollection(this);

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // The rectangle's size is read once from RenderSize here, so if the element is
                // resized later the drawn area keeps the old size.
                drawingContext.DrawRectangle(
                    new VisualBrush(adornedElement),
                    null,
                    new Rect(new Point(0, 0),
                    adornedElement.RenderSize));
            }
            visualChildren.Add(drawingVisual);
        }

        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return base.AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The only child added is a DrawingVisual, which is not a UIElement, so the drawing
            // keeps the coordinates it was drawn with.
            foreach (Visual visual in visualChildren)
            {
                if (visual is UIElement element)
                {
                    element.Arrange(new Rect(finalSize));
                }
            }

            return finalSize;
        }
    }
}
