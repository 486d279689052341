/*
 * Code-behind for a purchase window that loads its markup and subscribes handlers to its own
 * Closing and IsVisibleChanged events.
 */
using System.Windows;

namespace PDFConverter.Views
{
    /// <summary>
    /// VipTimePurchaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipTimePurchaseWindow : Window
    {
        public VipTimePurchaseWindow()
        {
            InitializeComponent();

            // Subscribing to its own events keeps no outside reference alive, so nothing needs
            // detaching.
            Closing += VipPurchaseWindow_Closing;
            IsVisibleChanged += VipPurchaseWindow_IsVisibleChanged;
        }

        private void VipPurchaseWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void VipPurchaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
