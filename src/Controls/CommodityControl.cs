/*
 * Control that holds the data for one purchasable item: its name, price, original price,
 * description, and the recommended and selected flags. All six values are dependency properties,
 * so templates and bindings can read and set them. The class adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Controls
{

    public class CommodityControl : Control
    {
        public string CommodityName
        {
            get { return (string)GetValue(CommodityNameProperty); }
            set { SetValue(CommodityNameProperty, value); }
        }
        public decimal CommodityPrice
        {
            get { return (decimal)GetValue(CommodityPriceProperty); }
            set { SetValue(CommodityPriceProperty, value); }
        }
        public decimal CommodityOriginalPrice
        {
            get { return (decimal)GetValue(CommodityOriginalPriceProperty); }
            set { SetValue(CommodityOriginalPriceProperty, value); }
        }
        public string CommodityDescription
        {
            get { return (string)GetValue(CommodityDescriptionProperty); }
            set { SetValue(CommodityDescriptionProperty, value); }
        }

        public bool IsRecommended
        {
            get { return (bool)GetValue(IsRecommendedProperty); }
            set { SetValue(IsRecommendedProperty, value); }
        }
        
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public CommodityControl()
        {
        }


        /// <summary>
        /// Strings default to string.Empty rather than null, so bindings show blank text until a
        /// value arrives.
        /// </summary>
        public static readonly DependencyProperty CommodityNameProperty = DependencyProperty.Register("CommodityName", typeof(string), typeof(CommodityControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The default is written as 0m because the registered type is decimal; an int literal 0
        /// would fail the type check at registration.
        /// </summary>
        public static readonly DependencyProperty CommodityPriceProperty = DependencyProperty.Register("CommodityPrice", typeof(decimal), typeof(CommodityControl), new PropertyMetadata(0m));

        /// <summary>
        /// Kept separate from CommodityPrice; nothing here compares the two.
        /// </summary>
        public static readonly DependencyProperty CommodityOriginalPriceProperty = DependencyProperty.Register("CommodityOriginalPrice", typeof(decimal), typeof(CommodityControl), new PropertyMetadata(0m));
        public static readonly DependencyProperty CommodityDescriptionProperty = DependencyProperty.Register("CommodityDescription", typeof(string), typeof(CommodityControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Both flags start false. IsSelected is a plain bool and is not tied to any selection
        /// group here.
        /// </summary>
        public static readonly DependencyProperty IsRecommendedProperty = DependencyProperty.Register("IsRecommended", typeof(bool), typeof(CommodityControl), new PropertyMetadata(false));
        
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(CommodityControl), new PropertyMetadata(false));
    }
}
