/*
 * Code-behind for the VIP purchase window. Once its content first renders, it shows the reward
 * overlay unless the app reports the coupon as already claimed. A clickable element opens the VIP
 * agreement.
 */
using System;
using Torlavex.AppBase;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PDFConverter.Views.ToolView;

namespace PDFConverter.Views
{
    /// <summary>
    /// VipPurchaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipPurchaseWindow : Window
    {
        public VipPurchaseWindow()
        {
            InitializeComponent();

            Closing += VipPurchaseWindow_Closing;
            ContentRendered += WinCleaner_VipProductUserControl_ContentRendered;
        }

        private void WinCleaner_VipProductUserControl_ContentRendered(object sender, EventArgs e)
        {
            // Detaching first makes the coupon check run at most once for this window.
            ContentRendered -= WinCleaner_VipProductUserControl_ContentRendered;
            if (!TorlavexApp.Instance.IsCouponClaimed)
            {
                // ApplicationIdle priority lets pending layout and rendering finish before the
                // overlay appears.
                Dispatcher.Invoke(() =>
                {
                    FeedClaimOverlay.ShowReward();
                }, DispatcherPriority.ApplicationIdle);
            }
        }

        private void VipPurchaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btn_VIPProtocol_Clicked(object sender, MouseButtonEventArgs e)
        {
            // Opens the agreement URL with the system's default handler.
            Process.Start(AppManager.Current.LegalInfo.VipAgreementUrl);
        }
    }
}
