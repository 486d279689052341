/*
 * Promotional pop-up that fades in at the bottom-right of the work area and stays topmost. Its buy
 * button brings back the main window, reports an analytics event and opens the goods window before
 * the pop-up closes.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Common.Share;
using Torlavex.Common.Tools;
using PDFConverter.Helper;
using System;
using System.Media;
using System.Windows;
using System.Windows.Media.Animation;

namespace PDFConverter.Views
{
    /// <summary>
    /// LdleTimeVipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LdleTimeVipWindow : Window
    {
        /// <summary>
        /// Kept so the buy button can bring the main window back; it is set once in the
        /// constructor.
        /// </summary>
        private MainWindow mainWindowInstance;
        public LdleTimeVipWindow(MainWindow newMainWindow)
        {
            InitializeComponent();
            
            // Positioning and the fade-in wait for Loaded, when the window is about to be shown.
            this.Loaded += LdleTimeVipWindow_Loaded;

            mainWindowInstance = newMainWindow;
            this.TitleText.Text = "双十一特惠！全场满70-20!";
            DescribeText1.Text = $"双十一狂欢，不可错过！轻松将PDF转换成各种格式，节省时间，解放工作。PDF转换器，助力您的办公效率。立即购买，享受转换的便捷！";
        }
        private void LdleTimeVipWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 得到工作区域的屏幕尺寸
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;

            //动画窗口的位置到右下角
            Left = screenWidth - Width;
            // For example, a 1920x1040 work area and a 300x200 window give Left 1620 and Top 840.
            Top = screenHeight - Height;

            // FillBehavior.Stop drops the animated value after one second, so Opacity returns to
            // its base value instead of holding the animation's final value of 1.
            var da = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(1),
                FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop,
            };
            this.BeginAnimation(Window.OpacityProperty, da);
            Topmost = true;
        }
        // 添加关闭按钮的事件处理程序
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OpenVipBtn_Click(object sender, RoutedEventArgs e)
        {
            // The main window is shown first, then the event is reported, then the goods window
            // opens. Close runs last.
            mainWindowInstance.ShowWindow();
            LimitToast.BelviLixAnalyTool.SendVipRelatedReporty("VIP_Purchase", "空闲窗口-进入VIP", "直接购买");            
            AppManager.Current.Payment.OpenGoodsWindow();
            this.Close();
        }
    }
}
