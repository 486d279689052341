/*
 * Backs a promotional dialog: it loads goods prices from the payment service, exposes a generated
 * masked phone string, and offers commands to close or open the goods window. The constructor
 * starts the goods query, fills PhoneNumber and sets a 24-hour countdown value that UpdateTime
 * lowers by one second per call and formats into Countdown. Close and NavigationToVIP both stop
 * the timer before invoking CloseAction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using PDFConverter.Helper;
using PDFConverter.LimitToast;
using PDFConverter.Utils;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace PDFConverter.ViewModel
{
    public class PromotionalViewModel : ObservableObject, IDialogResultable<Boolean>
    {
        private string _price;
        private string _originalPrice;
        private ICommand _closeCommand;
        private ICommand _updateInfoCommand;
        private ICommand _navigationToVipCommand;
        private string _phoneNumber;
        private DispatcherTimer _timer;
        private string _countdown;
        public PromotionalViewModel()
        {

            // Once the goods query finishes, the highest-priced item is picked, its prices are
            // formatted with #.## (39.9 stays 39.9, 99.00 becomes 99) and assigned through the UI
            // dispatcher, since the continuation may run off the UI thread.
            AppManager.Current.Payment.GetGoodsAsync().ContinueWith(t =>
            {
                if (t.IsCompleted)
                {
                    var info = t.Result.OrderByDescending(x => x.Price).FirstOrDefault();
                    if (info != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.Price = info.Price.ToString("#.##");
                            this.OriginalPrice = info.OrgPrice.ToString("#.##");
                        });
                    }
                }
            });
            UpdateInfo();
            // Countdown starts from 24 hours; each UpdateTime call subtracts one second.
            startTime = TimeSpan.FromHours(24);

        }
        private void UpdateTime(object sender, EventArgs e)
        {
            startTime = startTime - TimeSpan.FromSeconds(1);
            // Fields are not zero-padded: 23 h 5 min 9 s shows as 23:5:9.
            Countdown = $"{startTime.Hours}:{startTime.Minutes}:{startTime.Seconds}";
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        public string Countdown
        {
            get => _countdown;
            set => SetProperty(ref _countdown, value);
        }
        /// <summary>
        /// 价格
        /// </summary>
        public string Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }
        /// <summary>
        /// 原始价格
        /// </summary>
        public string OriginalPrice
        {
            get => _originalPrice;
            set => SetProperty(ref _originalPrice, value);
        }
        /// <summary>
        /// 电话号码
        /// </summary>
        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(Close));
        private void Close()
        {
            // Stopping first unhooks UpdateTime so the closed dialog no longer receives ticks.
            StopTimer();
            this.CloseAction?.Invoke();
        }
        /// <summary>
        /// 刷新用户信息
        /// </summary>
        public ICommand UpdateInfoCommand => _updateInfoCommand ?? (_updateInfoCommand = new RelayCommand(UpdateInfo));

        private void UpdateInfo()
        {
            PhoneNumber = getRandomTel();
        }

        /// <summary>
        /// 前往购买
        /// </summary>
        public ICommand NavigationToVipCommand => _navigationToVipCommand ?? (_navigationToVipCommand = new RelayCommand(NavigationToVIP));
        private void NavigationToVIP()
        {
            var reportStrPromtvip = "首次打开弹窗";
            SettingConfig.Instance.IsVip();
            AppManager.Current.Payment.OpenGoodsWindow();
            // Any exception from the two reporting calls is swallowed, so the timer is still
            // stopped and CloseAction still runs.
            try
            {
                BelviLixAnalyTool.SendDownloaderMsg(Enums.BDConvertType.VIPVisit, false, "");
                BelviLixAnalyTool.SendVipRelatedReporty("VIP_Purchase", "Enter_VIP", reportStrPromtvip);
            }
            catch (Exception e1)
            {

            }
            StopTimer();
            this.CloseAction?.Invoke();
        }
        public void StopTimer() {
            // Returns at once when no timer is held, so repeated calls do nothing; otherwise stops
            // it, unhooks UpdateTime and drops the reference.
            if (this._timer == null)
                return;
            this._timer.Stop();
            this._timer.Tick -= new EventHandler(this.UpdateTime);
            this._timer = null;
        }

        Random ran = new Random();
        public Boolean Result { 
            get; 
            set; 
        }
        public Action CloseAction { 
            get; 
            set; 
        }
        string[] telStarts = "134,135,136,137,138,139,150,151,152,157,158,159,130,131,132,155,156,133,153,180,181,182,183,185,186,176,187,188,189,177,178".Split(',');

        private TimeSpan startTime;

        private string getRandomTel()
        {
            // Next's upper bound is exclusive, so index runs from 0 to Length - 2 of telStarts.
            int index = ran.Next(0, telStarts.Length - 1);
            string first = telStarts[index];
            string second = "****";
            // ran.Next(1, 9100) gives 1 to 9099; adding 10000 and dropping the leading 1 yields
            // four digits, so 42 becomes 10042 and then 0042.
            string thrid = (ran.Next(1, 9100) + 10000).ToString().Substring(1);
            return first + second + thrid;
        }
    }
}
