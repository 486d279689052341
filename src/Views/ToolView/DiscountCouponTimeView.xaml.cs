/*
 * Code-behind for a user control exposing one bindable text property, VipText, whose default is a
 * fixed promotional caption shown when neither the markup nor the caller sets it.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views.ToolView
{
    /// <summary>
    /// DiscountCouponTimeView.xaml 的交互逻辑
    /// </summary>
    public partial class DiscountCouponTimeView : UserControl
    {
        public static readonly DependencyProperty VipTextProperty = DependencyProperty.Register(
       nameof(VipText),
       typeof(string),
       typeof(DiscountCouponTimeView),
       new PropertyMetadata("限时特惠，永久会员立减")
       );

        /// <summary>
        /// CLR wrapper over VipTextProperty; bindings bypass it and read or write the dependency
        /// property directly.
        /// </summary>
        public string VipText
        {
            get
            {
                return (string)GetValue(VipTextProperty);
            }
            set
            {
                SetValue(VipTextProperty, value);
            }
        }

        public DiscountCouponTimeView()
        {
            InitializeComponent();
        }
    }
}
