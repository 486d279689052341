/*
 * Code-behind for a clickable border that asks the account service to refresh user data one second
 * after a click. Each new click restarts that wait, so a burst of clicks leads to one refresh.
 */
using Torlavex.AppBase;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Views.ToolView

{
    /// <summary>
    /// RefreshVIPButton.xaml 的交互逻辑
    /// </summary>
    public partial class RefreshVIPButton : Border
    {

        /// <summary>
        /// Token source of the pending delayed refresh; it is replaced on every call.
        /// </summary>
        private CancellationTokenSource? _cts;

        // 将字体大小暴露为依赖属性，支持 XAML 绑定与动画
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register(
                nameof(FontSize),
                typeof(double),
                typeof(RefreshVIPButton),
                new PropertyMetadata(12.0));

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public RefreshVIPButton()
        {
            InitializeComponent();
        }
        public async void RefreshUserMethod()
        {
            // Cancels a still-waiting earlier call: its Task.Delay throws TaskCanceledException,
            // which is caught below, so that call skips UpdateUserAsync.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            try
            {

                // The one-second wait is the window in which a further click can still cancel this
                // refresh.
                await Task.Delay(1000, _cts.Token);
                await AppManager.Current.Account.UpdateUserAsync();
            }
            catch (TaskCanceledException)
            {

            }
        }

        private void clickBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RefreshUserMethod();
        }
    }
}
