/*
 * Drives a small tip that shows a countdown and offers two actions: open the goods purchase
 * window, or close the tip. Assigning LiveTime splits the time into four padded strings for
 * binding. The constructor subscribes to the account's UserChanged event, and the tip closes
 * itself once the user is a VIP. Close removes that subscription before asking ActViewHelper to
 * close the tip, so every path that closes the tip also detaches it from the account.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Torlavex.AppBase;
using PDFConverter.Helper;
using System;
using System.Windows.Input;

namespace PDFConverter.ViewModels
{
    public class VIPRetentionTipViewModel : ObservableObject
    {
        #region Show
        /// <summary>
        /// 显示
        /// </summary>
        private bool _show = true;
        /// <summary>
        /// 显示
        /// </summary>
        public bool Show
        {
            get => _show;
            set
            {
                SetProperty(ref _show, value);
            }
        }
        #endregion
        #region 倒计时
        /// <summary>
        /// 倒计时
        /// </summary>
        private TimeSpan _liveTime;
        /// <summary>
        /// 倒计时
        /// </summary>
        public TimeSpan LiveTime
        {
            get => _liveTime;
            set
            {
                _liveTime = value;
                // Each assignment rewrites all four strings: for example, 1 h 5 min 9 s 42 ms
                // gives "01", "05", "09", "042". TimeSpan.Hours excludes whole days, so 25 hours
                // shows as "01". LiveTime itself raises no change notification; only the four
                // strings do.
                FirstNum = _liveTime.Hours.ToString("D2");
                SecondNum = _liveTime.Minutes.ToString("D2");
                ThirdNum = _liveTime.Seconds.ToString("D2");
                FourthNum = _liveTime.Milliseconds.ToString("D3");
            }
        }
        /// <summary>
        /// These strings hold a single "0" until LiveTime is first assigned.
        /// </summary>
        private string _firstNum = "0";
        public string FirstNum { get => _firstNum; set => SetProperty(ref _firstNum, value); }
        private string _secondNum = "0";
        public string SecondNum { get => _secondNum; set => SetProperty(ref _secondNum, value); }
        private string _thirdNum = "0";
        public string ThirdNum { get => _thirdNum; set => SetProperty(ref _thirdNum, value); }
        private string _fourthNum = "0";
        public string FourthNum { get => _fourthNum; set => SetProperty(ref _fourthNum, value); }
        #endregion
        #region 命令
        private ICommand _closeCommand;
        /// <summary>
        /// The command is created on first access and then cached in the field.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(Close));

        private ICommand _openVIPRetentionViewCommand;
        public ICommand OpenVIPRetentionViewCommand => _openVIPRetentionViewCommand ?? (_openVIPRetentionViewCommand = new RelayCommand(OpenVIPRetentionView));
        #endregion

        public VIPRetentionTipViewModel()
        {
            // This subscription is removed only in Close.
            AppManager.Current.Account.UserChanged += Account_UserChanged;
        }
        private void Account_UserChanged(object sender, EventArgs e)
        {
            // A user change that does not make the user a VIP leaves the tip open.
            if (SettingService.Instance.IsVip)
            {
                Close();
            }
        }

        #region 挽留弹窗--打开会员购买页面
        private void OpenVIPRetentionView()
        {
            // Both the owner window and the goods settings are passed as null.
            AppManager.Current.Payment.OpenGoodsWindow((System.Windows.Window)null, (Torlavex.AppBase.Common.GoodsWindowSettings)null);
        }
        #endregion

        public void Close()
        {
            AppManager.Current.Account.UserChanged -= Account_UserChanged;
            ActViewHelper.CloseVIPRetentionTip();
        }

    }
}
