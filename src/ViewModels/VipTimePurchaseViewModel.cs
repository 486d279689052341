/*
 * Drives a purchase window for time-based VIP goods. On load it registers event handlers, starts a
 * countdown, picks a default pay type, fills the goods list sorted by price and selects one item.
 * Changing the selected item or pay type, a login change, an expired QR query or the end of the
 * countdown all lead to UpdateQrCode. That method computes the discount and, for a logged-in user,
 * requests a new payment QR image. Handlers are attached in LoadedAsync and detached in Unloaded,
 * which also stops the countdown, so the two calls are expected in pairs around the window's
 * lifetime.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DryIoc.ImTools;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI;
using PDFConverter.Helper.TimeHelper;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace PDFConverter.ViewModels
{
    /// <summary>
    /// 时长购买
    /// </summary>
    public partial class VipTimePurchaseViewModel : GoodsObservableObjects
    {
        #region 属性变量

        public VipTimePurchaseViewModel() : base() { }

        /// <summary>
        /// 窗口名称
        /// </summary>
        public override string WindowName => "Vip特权购买";

        /// <summary>
        /// 版本号
        /// </summary>
        public override string Version => AppManager.Current.AppInfo.Version;

        public override bool CanOpen => true;

        /// <summary>
        ///  商品集合
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PurchaseItem> goodsCollection = new();

        /// <summary>
        /// 是否登陆
        /// </summary>
        [ObservableProperty]
        private bool isLogin;

        /// <summary>
        /// 选中的商品
        /// </summary>
        [ObservableProperty]
        private PurchaseItem? selectedGoods;

        /// <summary>
        /// 支付方式
        /// </summary>
        [ObservableProperty]
        private PayType selectedPayType;

        /// <summary>
        /// 倒计时时间
        /// </summary>
        [ObservableProperty]
        private TimeSpan countDownTimeSpan;

        /// <summary>
        /// 倒计时定时器
        /// </summary>
        private CountdownTimer? _countdownTimer;

        /// <summary>
        /// 显示加载二维码进度条
        /// </summary>
        [ObservableProperty]
        private bool isShowProgressBar;

        /// <summary>
        /// 优惠金额
        /// </summary>
        [ObservableProperty]
        private decimal discountAmount;

        /// <summary>
        /// 是否lenovo平台
        /// </summary>
        [ObservableProperty]
        private bool isEvritraIntermodal;

        /// <summary>
        /// 是否正在加载
        /// </summary>
        [ObservableProperty]
        private bool isLoading;

        /// <summary>
        /// 是否跨屏lenovo
        /// </summary>
        [ObservableProperty]
        private bool isIntermodal;

        /// <summary>
        /// 是否优惠券
        /// </summary>
        [ObservableProperty]
        private bool isUseCoupon = true;

        /// <summary>
        /// 二维码
        /// </summary>
        [ObservableProperty]
        private ImageSource? qRCode;

        #endregion 属性变量

        #region 命令

        /// <summary>
        /// 联系我们
        /// </summary>
        [RelayCommand]
        private async Task ContactUsAsync()
        {
            await LimitToastHelp.ShowWXServerAsync();
        }

        /// <summary>
        /// 登录
        /// </summary>
        [RelayCommand]
        private async Task Login()
        {
            await AppManager.Current.Account.LoginAsync(Window);
        }

        [RelayCommand]
        private void Close()
        {
            if (Window != null)
            {
                Window.Close();
            }
        }

        /// <summary>
        /// 选中商品
        /// </summary>
        /// <returns></returns>
        [RelayCommand]
        private async Task SelectGoodsAsync()
        {
            // Requesting the code here also covers clicking an item that is already selected,
            // which raises no property change of its own.
            if (SelectedGoods != null)
            {
                await UpdateQrCode().ConfigureAwait(true);
            }
        }

        #endregion 命令

        /// <summary>
        /// Detaching handlers and stopping the timer keeps the shared AppManager services and the
        /// countdown from calling into this instance after the window unloads.
        /// </summary>
        public override void Unloaded()
        {
            UnregistEvent();
            _countdownTimer?.Stop();
        }

        #region 方法

        private void RegistEvent()
        {
            PropertyChanged += VipPurchaseViewModel_PropertyChanged;
            AppManager.Current.Payment.AutoQueryQrcodePayStateExpired += Payment_AutoQueryQrcodePayStateExpired;
            AppManager.Current.Account.LoginStateChanged += LoginStateChanged;
        }

        private void UnregistEvent()
        {
            PropertyChanged -= VipPurchaseViewModel_PropertyChanged;
            AppManager.Current.Payment.AutoQueryQrcodePayStateExpired -= Payment_AutoQueryQrcodePayStateExpired;
            AppManager.Current.Account.LoginStateChanged -= LoginStateChanged;
        }

        public async override Task LoadedAsync()
        {
            IsLoading = true;
            // Unsubscribing first means that if LoadedAsync runs again, each handler is still
            // attached once, so one event yields one QR request.
            UnregistEvent();
            RegistEvent();
            CountDownTimeSpanStart();
            // IsIntermodal is true for either of the two platforms, while IsEvritraIntermodal is
            // true only for evritra.
            IsIntermodal = AppManager.Current.AppInfo.Platform == PublishPlatform.compla ||
                AppManager.Current.AppInfo.Platform == PublishPlatform.evritra;
            IsEvritraIntermodal = AppManager.Current.AppInfo.Platform == PublishPlatform.evritra;
            IsLogin = AppManager.Current.Account.IsLogin;

            try
            {
                var payTypes = AppManager.Current.Payment.GetAllPayTypes();
                // Alipay is preferred when offered; otherwise the first listed pay type is used.
                if (payTypes.Any(p => p.PayType == PayType.aliPay))
                {
                    SelectedPayType = PayType.aliPay;
                }
                else
                {
                    SelectedPayType = payTypes.FirstOrDefault().PayType;
                }

                var goods = await AppManager.Current.Payment.GetGoodsByIdsAsync(ApplicationInformation.GetTransaltionGoodsId());
                // Sorting by descending price puts the most expensive goods first, and that first
                // item is marked as recommended below. Enterprise goods are wrapped with both
                // flags true and the rest with both false.
                goods.OrderByDescending(g => g.Price).ToArray()
                    .ForEach(g =>
                    {
                        if (g.VipType == VipType.enterprise)
                        {
                            UIEx.RunOnUI(() =>
                            {
                                GoodsCollection.Add(new PurchaseItem(g, true, true));
                            });
                        }
                        else
                        {
                            UIEx.RunOnUI(() =>
                            {
                                GoodsCollection.Add(new PurchaseItem(g, false, false));
                            });
                        }
                    });

                // 设置首个商品的推荐标签和原价
                GoodsCollection.First().Recommended = true;
                // The first item's OrgPrice is fixed at 110, so the discount UpdateQrCode shows
                // for it is 110 minus its price; a price of 89 gives 21. An empty goods list makes
                // First throw, and the catch below reports it.
                GoodsCollection.First().OrgPrice = 110;
                UIEx.RunOnUI(() =>
                {
                    IsUseCoupon = true;
                    // Max over VipType picks the highest enum value, and the first item carrying
                    // it becomes the selection. Assigning SelectedGoods raises PropertyChanged,
                    // which triggers the first QR request.
                    var vipType = GoodsCollection.Max(p => p.VipType);
                    SelectedGoods = GoodsCollection.FirstOrDefault(p => p.VipType == vipType);
                });
            }
            catch (Exception ex)
            {
                // Failures are only reported, and IsLoading is still reset afterwards.
                AppManager.Current.Analysis.SendExceptionEvent(ex);
            }

            IsLoading = false;
        }

        private void CountDownTimeSpanStart()
        {
            // Stopping the previous timer before replacing it keeps a single countdown running per
            // view model.
            _countdownTimer?.Stop();
            _countdownTimer = new CountdownTimer();

            _countdownTimer.TimeChanged += (remaining) =>
            {
                CountDownTimeSpan = remaining;
            };

            _countdownTimer.Completed += new Action(TimeCloseMethod);
            // The returned span is shown at once and also used as the timer's start, so the
            // display is right before the first tick arrives.
            var countDown = TorlavexApp.Instance.StartTimeMethod(0L, true);
            CountDownTimeSpan = countDown;
            _countdownTimer.Start(countDown);
        }

        private async void TimeCloseMethod()
        {
            // When the countdown ends the coupon offer lapses. The shared claimed flag is cleared,
            // the selected item falls back to its original price and the discount becomes zero.
            _countdownTimer?.Stop();
            CountDownTimeSpan = TimeSpan.Zero;
            TorlavexApp.Instance.IsCouponClaimed = false;
            IsUseCoupon = false;
            if(SelectedGoods != null)
            {
                SelectedGoods.Price = SelectedGoods.OrgPrice;
                SelectedGoods.Recommended = false;
                SelectedGoods.IsShowTag = false;
                DiscountAmount = 0m;
            }
            // Only the selected item's properties changed, not the SelectedGoods reference, so no
            // PropertyChanged fires here and the QR code must be refreshed explicitly to bill the
            // new price.
            await UpdateQrCode().ConfigureAwait(true);
        }

        private async void VipPurchaseViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection and pay-type changes trigger a new QR request; the other observable
            // properties this class sets are ignored here.
            if (e.PropertyName == nameof(SelectedGoods) || e.PropertyName == nameof(SelectedPayType))
            {
                await UpdateQrCode().ConfigureAwait(true);
            }
        }

        private async void LoginStateChanged(object? sender, EventArgs e)
        {
            // A login or logout updates IsLogin and asks for the code again, since UpdateQrCode
            // creates an order only for a logged-in user.
            IsLogin = AppManager.Current.Account.IsLogin;
            await UpdateQrCode().ConfigureAwait(true);
        }

        private async void Payment_AutoQueryQrcodePayStateExpired(object sender, PayArgs e)
        {
            // An expired QR code is replaced by a freshly created order for the current selection.
            await UpdateQrCode().ConfigureAwait(true);
        }

        private async Task UpdateQrCode()
        {
            IsShowProgressBar = true;
            if (SelectedGoods == null) return;

            // 设置优惠金额
            DiscountAmount = SelectedGoods.OrgPrice - SelectedGoods.Price;

            if (!AppManager.Current.Account.IsLogin)
            {
                return;
            }

            var orderInfo = new OrderInfo();
            orderInfo.GoodsId = SelectedGoods.Id;

            // 按账号类型设置支付方式
            if (AppManager.Current.Account.User.AccountType == AccountType.CaptainLock)
            {
                orderInfo.PayType = PayType.weiMengPay;
            }
            else
            {
                orderInfo.PayType = PayType.weiXinPay;
            }


            // The returned image replaces the previous code, and the progress bar is hidden only
            // after the order result arrives.
            var qrcodeResult = await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo, Window);
            QRCode = qrcodeResult.QrcodeImage;
            IsShowProgressBar = false;
        }

        #endregion 方法
    }
}
