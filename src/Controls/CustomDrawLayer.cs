/*
 * Layer element that passes its DrawingContext to the Rendering subscribers whenever WPF renders
 * it, so they do the actual drawing; Name is a plain string dependency property.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace PDFConverter.Controls
{
    /// <summary>
    /// 添加自定义图层，用于添加除标注外需要的矢量素材，即不和标注混在一起
    /// </summary>
    class CustomDrawLayer : UIElement
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(CustomDrawLayer), new PropertyMetadata(null));

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public event EventHandler<DrawingContext> Rendering;

        protected override void OnRender(DrawingContext drawingContext)
        {
            // With no subscriber nothing is drawn, and new content only appears when WPF renders
            // the element again.
            Rendering?.Invoke(this, drawingContext);
            base.OnRender(drawingContext);
        }
    }
}
