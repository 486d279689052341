/*
 * Code-behind for the settings page's language picker, along with several small windows and
 * controls. On load, the combo box is filled from SettingService as name and region code pairs and
 * the current language is selected while a guard flag is set. When the user picks a different
 * language, the code sets it on the service, updates the app name, saves it to user settings, then
 * rebuilds the main window at the same size once the dispatcher is idle. The close-prompt window
 * stores its checkbox in the global user config.
 */
using PDFConverter.Helper;
using PDFConverter.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Input;
using PDFConverter;
using Torlavex.Analysis;
using PDFConverter.Models;
using PDFConverter.Models.ApiModels;

namespace PDFConverter.Views
{
    public partial class SettingPageControl : UserControl
    {
        /// <summary>
        /// True while LanguageCombox_Loaded assigns items and a selection, so the selection change
        /// raised by that assignment is ignored.
        /// </summary>
        private bool _isLoadingLanguages;

        public SettingPageControl()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isLoadingLanguages || LanguageCombox.SelectedValue == null)
                return;

            var selectedLanguage = LanguageCombox.SelectedValue.ToString()!;
            // Choosing the language already in use, compared without regard to case, changes
            // nothing and skips the window rebuild.
            if (string.Equals(((LanguageModel)SettingService.Instance.CurrentItem).RegionCode, selectedLanguage, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The service language is set before the app name is refreshed, and the name is looked
            // up again after this change.
            SettingService.Instance.Language = selectedLanguage;
            RefreshApplicationName();
            try
            {
                // Stores the choice as UiCulture; any exception from saving is swallowed, so the
                // switch still applies even if it was not persisted.
                Properties.Settings.Default.UiCulture = selectedLanguage;
                Properties.Settings.Default.Save();
            }
            catch
            {
            }
            // ContextIdle defers the window rebuild until the dispatcher has finished the current
            // selection event and other pending work.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,new Action(RefreshMainWindow));
        }

        /// <summary>
        /// Replaces the main window with a new instance, which is built after the language change,
        /// keeping the old window's position, size and state.
        /// </summary>
        private static void RefreshMainWindow()
        {
            if (System.Windows.Application.Current?.MainWindow is not MainWindow currentWindow)
                return;

            // RestoreBounds gives the normal-state rectangle, so a maximized window reopens
            // maximized and still keeps its restored size.
            var bounds = currentWindow.RestoreBounds;
            var windowState = currentWindow.WindowState;
            var refreshedWindow = new MainWindow();
            refreshedWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            refreshedWindow.Left = bounds.Left;
            refreshedWindow.Top = bounds.Top;
            refreshedWindow.Width = bounds.Width;
            refreshedWindow.Height = bounds.Height;
            refreshedWindow.WindowState = windowState;

            // MainWindow is reassigned before the old window closes, so the application's main
            // window never refers to the closed one.
            System.Windows.Application.Current.MainWindow = refreshedWindow;
            refreshedWindow.Show();
            currentWindow.CloseForLanguageRefresh();
            refreshedWindow.Activate();
            // After the new window reaches Loaded priority, its layout is forced to run again.
            refreshedWindow.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                refreshedWindow.InvalidateMeasure();
                refreshedWindow.InvalidateArrange();
                refreshedWindow.UpdateLayout();
            }));
        }

        /// <summary>
        /// Recomputes the platform app name and writes it to the AppManager info, when present, and
        /// to the main view model.
        /// </summary>
        private static void RefreshApplicationName()
        {
            var appName = ApplicationInformation.GetAppNameByPlatform(ApplicationInformation.Platform);
            if (Torlavex.AppBase.AppManager.Current.AppInfo != null)
            {
                Torlavex.AppBase.AppManager.Current.AppInfo.AppName = appName;
            }

            ViewModelLocator.Instance.Main.AppName = appName;
        }

        private void LanguageCombox_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoadingLanguages = true;
            try
            {
                var languages = SettingService.Instance.LanguageList
                    .Select(language => new CategoryInfo
                    {
                        Name = language.DisplayName,
                        Value = language.RegionCode
                    })
                    .ToList();

                LanguageCombox.ItemsSource = languages;
                var currentCulture = SettingService.Instance.Language;
                // Fallback chain: exact code match, then the same language prefix, e.g. "en-GB"
                // picks "en-US"; a null culture tries "zh-". If nothing matches, "zh-CN" is
                // required, and First throws when it is absent.
                LanguageCombox.SelectedItem = languages.FirstOrDefault(language => language.Value.Equals(currentCulture, StringComparison.OrdinalIgnoreCase))
                    ?? languages.FirstOrDefault(language => language.Value.StartsWith((currentCulture ?? "zh-CN").Split('-')[0] + "-", StringComparison.OrdinalIgnoreCase))
                    ?? languages.First(language => language.Value == "zh-CN");
            }
            finally
            {
                _isLoadingLanguages = false;
            }
        }

        /// <summary>
        /// Item shown in the combo box; ToString returns Name, so the display name appears wherever
        /// the item is shown as text.
        /// </summary>
        public sealed class CategoryInfo
        {
            public string Name { get; set; }

            public string Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }
    }
    public partial class AIHelperUserControl : System.Windows.Controls.UserControl
    {
        public AIHelperUserControl()
        {
            InitializeComponent();
        }
    }
    public partial class CloseMessageWindow : System.Windows.Window
    {
        public CloseMessageWindow()
        {
            InitializeComponent();
        }
        void No_Click(object sender,System.Windows.RoutedEventArgs e)
        {
            // An unchecked or indeterminate box stores false; both buttons save the box before
            // setting DialogResult, which closes the dialog.
            GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IsShowCloseTip = ShowCB.IsChecked.GetValueOrDefault();
            DialogResult = false;
        }
        void Yes_Click(object sender,System.Windows.RoutedEventArgs e)
        {
            GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IsShowCloseTip = ShowCB.IsChecked.GetValueOrDefault();
            DialogResult = true;
        }
    }
    public partial class CollectionOfReasonsForClosingWindow : System.Windows.Window
    {
        public CollectionOfReasonsForClosingWindow()
        {
            InitializeComponent();
            // Owned by the current main window, so it stays on top of that window and closes with
            // it.
            Owner = System.Windows.Application.Current.MainWindow;
        }
        private void Border_MouseLeftButtonDown(object sender,System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging the border moves the borderless window; DragMove must run while the left
            // button is down.
            DragMove();
        }
        //提交反馈问题
        private void SubmitBtn_Click(object sender,System.Windows.RoutedEventArgs e)
        {
            // Every branch closes the window.
            if (RB_OtherFeedback.IsChecked.GetValueOrDefault())
            {
                if (TB_OtherReasons.Text.Trim().Length > 0)
                {
                    Close();
                }
                else
                {
                    Close();
                }
            }
            Close();
        }
    }

    public partial class CommentJumpControl : UserControl
    {
        public CommentJumpControl()
        {
            this.InitializeComponent();
            // Each control gets its own new view model instance as DataContext.
            this.DataContext = new PDFConverter.ViewModel.CommentJumpViewModel();
        }
    }
}
