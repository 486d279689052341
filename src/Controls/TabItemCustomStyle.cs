/*
 * Extends TabItem with two image-valued dependency properties, BackgroundImage and IsSelectImage,
 * that a style or control template can bind to. The class adds no behavior of its own. Both CLR
 * wrappers only forward to GetValue and SetValue on the registered properties, so setting them
 * from XAML, bindings or code all go through the property system.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace PDFConverter.Controls;

/// <summary>
/// -----------------------------------------------------------------------------
/// Project	: PDFConverter
/// Class	: TabItemCustomStyle
/// 
/// -----------------------------------------------------------------------------
/// <summary>
/// 添加了TabItem的自定义封装样式
public class TabItemCustomStyle : TabItem
{
    // Methods
    public TabItemCustomStyle()
    {
    }


    // Properties
    public ImageSource BackgroundImage
    {
        get
        {
            return (ImageSource)this.GetValue(TabItemCustomStyle.BackgroundImageProperty);
        }
        set
        {
            this.SetValue(TabItemCustomStyle.BackgroundImageProperty, value);
        }
    }

    public ImageSource IsSelectImage
    {
        get
        {
            return (ImageSource)this.GetValue(TabItemCustomStyle.IsSelectImageProperty);
        }
        set
        {
            this.SetValue(TabItemCustomStyle.IsSelectImageProperty, value);
        }
    }


    // Fields
    public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(TabItemCustomStyle), new PropertyMetadata());
    /// <summary>
    /// Both registrations pass an empty PropertyMetadata, so each image defaults to null and no
    /// change callback runs. A template using them must cope with a missing image.
    /// </summary>
    public static readonly DependencyProperty IsSelectImageProperty = DependencyProperty.Register("IsSelectImage", typeof(ImageSource), typeof(TabItemCustomStyle), new PropertyMetadata());
}
