/*
 * A window that, every 3.5 seconds, asks its MediaVipPopupViewModel to run UpdateFakerUserName. A
 * timeline's state-change event starts the timer, and closing the window stops it for good.
 */
using PDFConverter.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PDFConverter.Views.Activity
{
    /// <summary>
    /// MediaVipPpoupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MediaVipPpoupWindow : Window
    {  // 创建计时器对象
        /// <summary>
        /// Set to null once the window closes; the other handlers check for that.
        /// </summary>
        private DispatcherTimer timer;
        public MediaVipPpoupWindow()
        {
            //每 3.5s 更新一次界面 用户列表
            timer = new DispatcherTimer(TimeSpan.FromSeconds(3.5), DispatcherPriority.DataBind, UpdateInfo, Dispatcher.CurrentDispatcher);
            Closed += MediaVipPpoupWindow_Closed;
            InitializeComponent();
        }
        private void MediaVipPpoupWindow_Closed(object sender, EventArgs e)
        {
            // This guard makes a repeated Closed call do nothing after teardown.
            if (timer == null) return;
            timer.Stop();
            // Detaching the handler and dropping the field leaves the timer with no reference back
            // to this window.
            timer.Tick -= UpdateInfo;
            timer = null;
        }
        private void UpdateInfo(object sender, EventArgs e)
        {
            // 在计时器中执行的操作
            if (this.DataContext is MediaVipPopupViewModel vm)
            {
                // A tick does nothing unless the DataContext is this view model type.
                vm.UpdateFakerUserName();
            }
        }

        private void Timeline_OnCurrentStateInvalidated(object sender, EventArgs e)
        {
            // The null-conditional call means a timeline event after closing restarts nothing.
            timer?.Start();
        }
    }
}
