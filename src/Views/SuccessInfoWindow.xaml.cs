/*
 * Notice window that shows a message, and once StartCloseTimer is called, waits one second, fades
 * its opacity from 1 to 0 over 0.2 seconds, then closes. If the timer is never started, the window
 * stays open.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PDFConverter.Views
{
    public partial class SuccessInfoWindow : Window
    {
        public SuccessInfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 开启定时关闭
        /// </summary>
        public void StartCloseTimer(string defaultText = "合并成功")
        {
            this.textBlock.Text = defaultText;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += TimerTick;
            timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            var timer = (DispatcherTimer)sender;
            // Stopping and unsubscribing makes the tick handler run only once per timer.
            timer.Stop();
            timer.Tick -= TimerTick;

            var da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.2)));
            da.Completed += (s, args) =>
            {
                // Closing waits for the fade to finish so the animation stays visible.
                this.Close();
            };
            this.BeginAnimation(UIElement.OpacityProperty, da);
        }
    }
}
