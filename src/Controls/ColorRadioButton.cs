/*
 * Radio button with two extra string properties, HighLightedColor and NormalColor, each defaulting
 * to an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Controls
{
    public class ColorRadioButton : RadioButton
    {
        public ColorRadioButton()
        {
        }

        static ColorRadioButton()
        {
            // The static constructor assigns these fields before any instance exists, so
            // registration is complete before either property is read.
            HighLightedColorProperty = DependencyProperty.Register(
                nameof(HighLightedColor),
                typeof(string),
                typeof(ColorRadioButton),
                new PropertyMetadata(""));

            NormalColorProperty = DependencyProperty.Register(
                nameof(NormalColor),
                typeof(string),
                typeof(ColorRadioButton),
                new PropertyMetadata(""));

            // Makes WPF look up a default style keyed by ColorRadioButton instead of reusing the
            // RadioButton style, so a style for this type has to exist in the theme resources for
            // the control to render as intended.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ColorRadioButton),
                new FrameworkPropertyMetadata(typeof(ColorRadioButton)));
        }

        public string HighLightedColor
        {
            get { return (string)GetValue(HighLightedColorProperty); }
            set { SetValue(HighLightedColorProperty, value); }
        }

        public string NormalColor
        {
            get { return (string)GetValue(NormalColorProperty); }
            set { SetValue(NormalColorProperty, value); }
        }

        public static readonly DependencyProperty HighLightedColorProperty;

        public static readonly DependencyProperty NormalColorProperty;
    }
}
