/*
 * Drives the VIP retention purchase window. It runs a countdown and shows a discounted item's
 * price breakdown and a payment QR code. On load it reads the remaining time and closes the window
 * at once if none is left. Otherwise it hooks payment, login and its own property-change events,
 * picks a pay type, loads the permanent and retention goods, computes the discounts and requests a
 * QR code order. The QR code is rebuilt whenever the pay type, the login state or QR expiry
 * changes. OnUnloaded unhooks the events and stops the timer.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Torlavex.AppBase;
using PDFConverter.Helper.TimeHelper;
using Torlavex.Models.App;
using PDFConverter.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;


namespace PDFConverter.ViewModels
{
    public partial class VipRetentionViewModel : GoodsObservableObjects
    {
        [ObservableProperty]
        private bool isShowProgressBar;
        [ObservableProperty]
        private bool isLogin;
        [ObservableProperty]
        private bool isIntermodal;
        [ObservableProperty]
        private PurchaseItem retentionGoods;

        [ObservableProperty]
        private PayType selectedPayType;

        [ObservableProperty]
        private TimeSpan countDownTimeSpan;

        [ObservableProperty]
        private ImageSource qRCode;
        [ObservableProperty]
        private decimal discount1;
        /// <summary>
        /// Discount2 starts at 60 and OriginalPrice at the Original constant (198) until loading
        /// replaces them with server prices.
        /// </summary>
        [ObservableProperty]
        private decimal discount2 = 60;
        [ObservableProperty]
        private decimal originalPrice = Original;
        [ObservableProperty]
        private string discountExpression;

        private CountdownTimer _dispatcherTimer;
        private bool _TimeOver;
        public bool TimeOver
        {
            get { return _TimeOver; }
            set
            {
                // A notification is raised only when the value actually changes.
                if (_TimeOver != value)
                {
                    _TimeOver = value;
                    OnPropertyChanged(nameof(TimeOver));
                }
            }
        }      
        private const decimal Original = 198;
        [RelayCommand]
        public void Close()
        {
            if (Window != null)
            {
                Window.Close();
            }
        }

        [RelayCommand]
        private async Task Login()
        {
            await AppManager.Current.Account.LoginAsync(Window);
        }

        /// <summary>
        /// 卸载
        /// </summary>
        protected override void OnUnloaded()
        {
            // This undoes what OnLoadedAsync registered and stops the countdown.
            UnregistEvent();
            _dispatcherTimer?.Stop();
        }

        private void RegistEvent()
        {
            AppManager.Current.Payment.AutoQueryQrcodePayStateExpired += Payment_AutoQueryQrcodePayStateExpired;
            AppManager.Current.Account.LoginStateChanged += LoginStateChanged;
            PropertyChanged += VipRetentionViewModel_PropertyChanged;
        }

        private void UnregistEvent()
        {
            AppManager.Current.Payment.AutoQueryQrcodePayStateExpired -= Payment_AutoQueryQrcodePayStateExpired;
            AppManager.Current.Account.LoginStateChanged -= LoginStateChanged;
            PropertyChanged -= VipRetentionViewModel_PropertyChanged;
        }

        /// <summary>
        /// 查询商品信息
        /// </summary>
        protected override async Task OnLoadedAsync()
        {
            // The result of this call is not used; the countdown uses the value from the second
            // call inside CountDownTimeSpanStart.
            TorlavexApp.Instance.StartTimeMethod(0, false);
            CountDownTimeSpanStart();
            // When the time has already run out, the window is closing, so no events are hooked
            // and no goods are loaded.
            if (TimeOver)
                return;
            // Removing the handlers first means a repeated load never attaches them twice.
            // Removing a handler that is not attached does nothing.
            UnregistEvent();
            RegistEvent();
            // IsIntermodal is true only for these four publish platforms.
            IsIntermodal = AppManager.Current.AppInfo.Platform == PublishPlatform.Wo_Office ||
                             AppManager.Current.AppInfo.Platform == PublishPlatform.iWPS ||
                             AppManager.Current.AppInfo.Platform == PublishPlatform.Evritra_ECP ||
                             AppManager.Current.AppInfo.Platform == PublishPlatform.Evritra_ECP_MAX;
            IsLogin = AppManager.Current.Account.IsLogin;

            // Any exception in this block is sent to Analysis, and the remaining load steps are
            // skipped.
            try
            {
                var payTypes = AppManager.Current.Payment.GetAllPayTypes();
                // Native is preferred when offered; otherwise the first listed pay type is used.
                if (payTypes.Any(p => p.PayType == PayType.Native))
                {
                    SelectedPayType = PayType.Native;
                }
                else
                {
                    SelectedPayType = payTypes.FirstOrDefault().PayType;
                }


                //原价
                var proList = await AppManager.Current.Payment.GetGoodsAsync();
                var permanent = proList.FirstOrDefault(p => p.VipType == VipType.Permanent);

                //折后
                var retentionGoodsArray = await AppManager.Current.Payment.GetGoodsByIdsAsync(new string[] { ApplicationInformation.RetentionGoodKey });
                // Only the first goods item returned for RetentionGoodKey is used.
                RetentionGoods = new PurchaseItem(retentionGoodsArray.FirstOrDefault(),false,false);

                //折扣
                OriginalPrice = permanent.OrgPrice;
                // For example, OrgPrice 198, Price 128 and retention price 68 give Discount1 70,
                // Discount2 60 and the expression "198-70-60=". Only Discount1 is formatted N0.
                Discount1 = permanent.OrgPrice - permanent.Price;
                Discount2 = permanent.Price - RetentionGoods.Price;
                DiscountExpression = $"{OriginalPrice}-{Discount1:N0}-{Discount2}=";

                await UpdateQrcode();
            }
            catch (Exception ex)
            {
                AppManager.Current.Analysis.SendExceptionEvent(ex);
            }
        }

        /// <summary>
        /// RegistEvent runs before SelectedPayType is set during load, so that assignment can land
        /// here. If RetentionGoods is still null at that point, UpdateQrcode returns early.
        /// </summary>
        private async void VipRetentionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedPayType))
            {
                await UpdateQrcode();
            }
        }

        private async void LoginStateChanged(object sender, EventArgs e)
        {
            IsLogin = AppManager.Current.Account.IsLogin;
            await UpdateQrcode();   
        }

        private async void Payment_AutoQueryQrcodePayStateExpired(object sender, PayArgs e)
        {
            await UpdateQrcode();
        }

        /// <summary>
        /// 刷新二维码
        /// </summary>
        private async Task UpdateQrcode()
        {
            // The progress bar is shown first. If the user is logged out or no goods are loaded,
            // it stays shown and no QR code is requested.
            IsShowProgressBar = true;
            if (!AppManager.Current.Account.IsLogin)
            {
                return;
            }
            if(RetentionGoods == null)
            {
                return;
            }
            OrderInfo orderInfo = new OrderInfo
            {
                GoodsId = RetentionGoods.Id,

            };
            // OEM accounts always pay with ComPosite, whatever pay type is selected.
            if (AppManager.Current.Account.User.AccountType == AccountType.Oem)
            {
                orderInfo.PayType = PayType.ComPosite;
            }
            else
            {
                orderInfo.PayType = SelectedPayType;
            }

            var payStateResult = await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo, Window);
            QRCode = payStateResult.QrcodeImage;
            IsShowProgressBar = false;
        }

        #region 
        //展示倒计时
        private void CountDownTimeSpanStart()
        {
            TimeSpan timeSpan = TorlavexApp.Instance.StartTimeMethod(0, false);
            LoadedCountdownTimer(timeSpan);
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="timeSpan"></param>
        private void LoadedCountdownTimer(TimeSpan timeSpan)
        {
            // When no time remains, the window closes at once without creating a timer.
            if (timeSpan == TimeSpan.Zero)
            {
                CountDownTimeSpan = TimeSpan.Zero;
                TimeOver = true;
                TimeCloseMethod();
                return;
            }
            // The timer ticks every 50 ms, and each tick copies the remaining time into
            // CountDownTimeSpan.
            _dispatcherTimer = new CountdownTimer(TimeSpan.FromMilliseconds(50));
            _dispatcherTimer.TimeChanged += (remaining) =>
            {
                CountDownTimeSpan = remaining;
            };
            _dispatcherTimer.Completed += () =>
            {
                CountDownTimeSpan = TimeSpan.Zero;
                TimeOver = true;
                TimeCloseMethod();
            };
            _dispatcherTimer.Start(timeSpan);
            // TimeOver is cleared only after the timer has started.
            TimeOver = false;
        }
        /// <summary>
        /// 结束
        /// </summary>
        public void TimeCloseMethod()
        {
            // This runs both from the countdown's completion and from a zero start. It stops the
            // timer, resets IsCouponClaimed and closes the window if there is one.
            _dispatcherTimer?.Stop();
            TorlavexApp.Instance.IsCouponClaimed = false;
            Window?.Close();
        }
        #endregion
        public override string Version { get => AppManager.Current.AppInfo.Version; }
        public override string WindowName => "Vip挽留";
    }
}
