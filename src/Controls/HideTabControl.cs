/*
 * Defines two routed commands, Hide and Show, and a tab control that handles them by setting its
 * HideContent property to true or false. Because the command bindings sit on the tab control, the
 * commands take effect when they are invoked on any element inside it, as command routing bubbles
 * up to it. Templates can bind to HideContent to hide the selected tab's content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PDFConverter.Controls
{
    public static class CustomControlsCommands
    {
        /// <summary>
        /// Hide command begin displayed within the context menu.
        /// </summary>
        public static RoutedCommand Hide { get; } = new RoutedCommand("Hide", typeof(CustomControlsCommands));

        /// <summary>
        /// Show command begin displayed within the context menu.
        /// </summary>
        public static RoutedCommand Show { get; } = new RoutedCommand("Show", typeof(CustomControlsCommands));
    }


    /// <summary>
    /// 当前标签页是否显示内容
    /// </summary>
    public class HideTabControl : TabControl
    {
        public static readonly DependencyProperty HideContentProperty;

        static HideTabControl()
        {
            HideContentProperty = DependencyProperty.Register("HideContent", typeof(bool), typeof(HideTabControl),
                new PropertyMetadata(false));
        }

        public HideTabControl()
        {
            this.CommandBindings.Add(new CommandBinding(CustomControlsCommands.Hide, 
                new ExecutedRoutedEventHandler((s, e) =>
                {
                    // SetCurrentValue changes the value without replacing a binding or style set
                    // on HideContent, which the CLR setter would replace.
                    this.SetCurrentValue(HideContentProperty, true);
                })));

            this.CommandBindings.Add(new CommandBinding(CustomControlsCommands.Show,
                new ExecutedRoutedEventHandler((s, e) =>
                {
                    this.SetCurrentValue(HideContentProperty, false);
                })));
        }

        public bool HideContent 
        {
            get { return (bool)this.GetValue(HideContentProperty); }
            set { this.SetValue(HideContentProperty, value); }
        }
    }
}
