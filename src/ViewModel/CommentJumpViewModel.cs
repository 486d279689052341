using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using PDFConverter.Utils;

namespace PDFConverter.ViewModel
{
    internal class CommentJumpViewModel : ObservableObject, IDialogResultable<bool>
    {

        /// <summary>
        /// Checkbox state stored as an int. Only the value 1 counts as checked when the dialog
        /// closes.
        /// </summary>
        private int _notRemindAgain;
        public bool Result { get; set; }
        /// <summary>
        /// Set by whoever shows the dialog. Closed checks it for null, so leaving it unset just
        /// means the view model never closes the window itself.
        /// </summary>
        public Action CloseAction { get; set; }

        public RelayCommand GoCommentCommand { get; set; }

        public RelayCommand CloseCommand { get; set; }

        public CommentJumpViewModel()
        {
            GoCommentCommand = new RelayCommand(OpenShop);
            CloseCommand = new RelayCommand(Closed);
        }
        public int NotRemindAgain
        {
            get => _notRemindAgain;
            set
            {
                _notRemindAgain = value;
                OnPropertyChanged("NotRemindAgain");
            }
        }

        private void Closed()
        {
            // Any value other than 1 leaves the config untouched, so the reminder can still appear
            // next time.
            if (NotRemindAgain == 1)
            {
                BelviLixAnalysisManager.TrackCustomEventReport("CommentsJump", "不在提醒", "勾选", "", "");
                GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.NoOpenCommentJump = 1;
            }
            if (CloseAction != null)
            {
                CloseAction();
            }
        }

        /// <summary>
        /// 打开商店
        /// </summary>
        private void OpenShop()
        {
            if (IsInstallStore())
            {
                Process.Start(
                    @"leashop://startup?devAppId=YOUR_DEV_APP_ID&command=YOUR_COMMAND_TOKEN&score=5");
                BelviLixAnalysisManager.TrackCustomEventReport("CommentsJump", "打开商店评论", "", "", "");
            }
            else
            {
                HandyControl.Controls.MessageBox.Info($"未找到示例商店路径", null);
                BelviLixAnalysisManager.TrackCustomEventReport("CommentsJump", "无法打开商店", "", "", "");
            }

            // Runs after both branches so that the remind choice is saved and the dialog closes
            // whether or not the store could be opened.
            Closed();
        }

        public static bool IsInstallStore()
        {
            var version1 = Registry
                .GetValue(
                    "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\EvritraAppStore_is1",
                    "DisplayVersion", null)?.ToString();
            if (!string.IsNullOrEmpty(version1) && new Version(version1) >= new Version("8.7.0.0"))
            {
                return true;
            }
            return false;
        }
    }
}
