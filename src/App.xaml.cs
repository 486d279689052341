/*
 * Sets up app-wide startup behavior and launch state. The static constructor removes keyboard
 * focus visuals from every control, both by overriding the default FocusVisualStyle for Control
 * and by clearing the style each time an element gets keyboard focus. The instance constructor
 * loads the XAML, picks the UI language from the saved setting, and sets the app name from the
 * fixed platform. AssociateFiles and ExeAction hold a launch request, and ClearExeAction resets
 * both.
 */
using Torlavex.AppBase;
using Torlavex.UI.Controls;
using PDFConverter.PdfActivity.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public static string[]? AssociateFiles;
        public static string? ExeAction;
        public static bool IsCommandOpen;//外部命令打开，如右键PDF转换器打开
        /// <summary>
        /// 全局关闭控件默认按下Tab/上下左右键交互视觉效果
        /// </summary>
        static App()
        {
            // Changing the default for Control removes the focus rectangle from every Control
            // subtype that does not set its own FocusVisualStyle.
            FrameworkElement.FocusVisualStyleProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(null));
            var focusHandler = new KeyboardFocusChangedEventHandler(ClearFocusVisualStyle);
            // The metadata default does not reach styles or templates that set FocusVisualStyle
            // explicitly, so these class handlers clear the local value on every keyboard focus
            // gain, for both element hierarchies.
            EventManager.RegisterClassHandler(typeof(Control), Keyboard.GotKeyboardFocusEvent, focusHandler);
            EventManager.RegisterClassHandler(typeof(FrameworkContentElement), Keyboard.GotKeyboardFocusEvent, focusHandler);
        }

        /// <summary>
        /// FrameworkElement and FrameworkContentElement are separate hierarchies, so at most one
        /// branch applies to a given sender.
        /// </summary>
        private static void ClearFocusVisualStyle(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                element.FocusVisualStyle = null;
                return;
            }
            if (sender is FrameworkContentElement contentElement)
            {
                contentElement.FocusVisualStyle = null;
            }
        }

        public App()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception)
            {
            }

            var defaultLanguage = "zh-CN";
            var ui = PDFConverter.Properties.Settings.Default.UiCulture;/*从配置文件读取语言标记*/
            // A null, empty or whitespace setting falls back to "zh-CN"; a value such as "en-US"
            // is used as is.
            PDFConverter.Helper.SettingService.Instance.Language = string.IsNullOrWhiteSpace(ui) ? defaultLanguage : ui;
            // When AppInfo is null at this point, no app name is assigned.
            if (AppManager.Current.AppInfo != null)
            {
                AppManager.Current.AppInfo!.AppName = ApplicationInformation.GetAppNameByPlatform(ApplicationInformation.Platform);
            }
        }

        /// <summary>
        /// After this call, both AssociateFiles and ExeAction read null.
        /// </summary>
        public static void ClearExeAction()
        {
            ExeAction = null;
            AssociateFiles = null;
        }
    }
}
