/*
 * Runs a popup that loops an intro video, offers two VIP goods with a coupon countdown and shows a
 * payment QR code for the chosen good and pay type. OnLoadedAsync keeps the window hidden until
 * Loaded reports the video opened, then shows the dialog, starts the countdown, picks a default
 * pay type, loads both goods and sets SelectMainGoods. That property change, the pay-type
 * commands, login and coupon expiry all lead to UpdateQrCode, which recomputes Discount and, when
 * logged in, cancels the previous token source and requests a new order in the background.
 * OnUnloaded releases the timer, token, video and event hooks that OnLoadedAsync re-attaches.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI;
using PDFConverter.Helper;
using PDFConverter.Models;

namespace PDFConverter.ViewModels
{
    public partial class MediaVipPopupViewModel : GoodsObservableObjects
    {
        /// <summary>
        /// Position in _fakerUsers for the next UpdateFakerUserName call; it wraps to 0 after the
        /// last entry.
        /// </summary>
        private int _index = 0;
        private PDFConverter.Helper.TimeHelper.CountdownTimer? _countdownTimer;
        /// <summary>
        /// Replaced on every QR request in UpdateQrCode; OnUnloaded cancels, disposes and nulls it.
        /// </summary>
        private System.Threading.CancellationTokenSource? CancellationTokenSource;
        private string[] _fakerUsers = new string[] { "流云随行", "梦里花落", "星河映影", "清风徐来", "雨中漫步", "小熊软糖", "彩虹泡泡", "萌萌小兔", "糖果小精灵", "小星星闪闪", "诗酒趁年华", "一抹晨曦", "竹影摇曳", "风吟月舞", "梦回故里" };
        /// <summary>
        /// 用于绑定二维码
        /// </summary>
        [ObservableProperty]
        private ImageSource qRCode;

        /// <summary>
        /// 加载动画所使用的的视频
        /// </summary>
        [ObservableProperty]
        private MediaElement media;

        /// <summary>
        /// True while a QR order is being requested; cleared on the UI thread once the new image is
        /// applied.
        /// </summary>
        [ObservableProperty]
        private bool isLoaded;

        /// <summary>
        /// 多模态
        /// </summary>
        [ObservableProperty]
        private bool isIntermodal;

        
        /// <summary>
        /// 联想定制
        /// </summary>
        [ObservableProperty]
        private bool isEvritra;

        /// <summary>
        /// 伪随机名字
        /// </summary>
        [ObservableProperty]
        private string fakerUserName;
        
        /// <summary>
        /// 登录状态
        /// </summary>
        [ObservableProperty]
        private bool isLogin;
        /// <summary>
        /// 优惠券倒计时剩余时间（ vip）
        /// </summary>
        [ObservableProperty]
        private TimeSpan countdown;

        /// <summary>
        /// 折扣
        /// </summary>
        [ObservableProperty]
        private decimal discount;
        /// <summary>
        /// 普通vip商品
        /// </summary>
        [ObservableProperty]
        private PurchaseItem? mainGoods;
        /// <summary>
        /// 次级vip商品
        /// </summary>
        [ObservableProperty]
        private PurchaseItem? otherGoods;
        /// <summary>
        /// 主级vip
        /// </summary>
        [ObservableProperty]
        private bool selectMainGoods;

        /// <summary>
        /// 次级vip
        /// </summary>
        [ObservableProperty]
        private bool selectOtherGoods;

        /// <summary>
        /// UpdateQrCode reads the backing field payType directly when building the order.
        /// </summary>
        [ObservableProperty]
        private PayType payType;

        public override string WindowName => "优惠弹窗";

        public MediaVipPopupViewModel()
        {
            // Manual-mode video owned by the view model; the MediaEnded handler rewinds and
            // replays it so it loops.
            Media=new MediaElement();
            Media.MediaEnded += Media_MediaEnded1;

            // OnLoadedAsync removes and re-adds these same handlers, so the net result stays one
            // subscription each.
            PropertyChanged += MediaVipPopupViewModel_PropertyChanged;

            AppManager.Current.Account.LoginStateChanged += LoginStateChanged;
            Countdown = TimeSpan.Zero;
            CancellationTokenSource = new System.Threading.CancellationTokenSource();
        }

        private void LoginStateChanged(object? sender, EventArgs e)
        {
            IsLogin = AppManager.Current.Account.IsLogin;
            // Only a change to logged in refreshes the code; on logout IsLogin is just cleared.
            if (IsLogin)
            {
                UpdateQrCode();
            }
        }

        private void MediaVipPopupViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectMainGoods changes trigger a refresh; SelectOtherGoods changes alone do
            // not.
            if (e.PropertyName == nameof(SelectMainGoods))
            {
                UpdateQrCode();
            }
        }

        /// <summary>
        /// Hides the base Loaded with new. Completes with true once the video opens and false if
        /// opening fails, so callers can wait for the first frame before showing the window.
        /// </summary>
        public new Task Loaded()
        {
            var tcs = new TaskCompletionSource<bool>();
            UIEx.RunOnUI(() =>
            {
                RoutedEventHandler? mediaOpened = null;
                EventHandler<ExceptionRoutedEventArgs>? mediaFailed = null;

                mediaOpened = (s, e) =>
                {
                    // Both handlers detach each other, so a later reopen of the source cannot
                    // touch this completed task.
                    Media.MediaOpened -= mediaOpened;
                    Media.MediaFailed -= mediaFailed;
                    // Held paused after opening; OnLoadedAsync rewinds and plays it only after the
                    // dialog is shown.
                    Media.Pause();
                    tcs.TrySetResult(true);
                };

                mediaFailed = (s, e) =>
                {
                    Media.MediaOpened -= mediaOpened;
                    Media.MediaFailed -= mediaFailed;
                    tcs.TrySetResult(false);
                };

                // Manual is needed for the Play, Pause and Stop calls here to control playback.
                Media.LoadedBehavior = MediaState.Manual;
                Media.MediaOpened += mediaOpened;
                Media.MediaFailed += mediaFailed;
                Media.Source = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Videos", "PDF转换编辑器@2x.mp4"), UriKind.Absolute);
                Media.Play();
            });
            return tcs.Task;
        }

        private void Media_MediaEnded1(object sender, EventArgs e)
        {
            Media.Position = TimeSpan.Zero;
            Media.Play();
        }

        [RelayCommand]
        private async Task LoginAsync()
        {
            if(!AppManager.Current.Account.IsLogin)
            {
                await AppManager.Current.Account.LoginAsync();
            }
        }

        [RelayCommand]
        private void AliPay()
        {
            PayType = PayType.AliPay;
            UpdateQrCode();
        }

        [RelayCommand]
        private void WxPay()
        {
            PayType = PayType.WxPay;
            UpdateQrCode();
        }

        /// <summary>
        /// Discount is computed even when logged out, e.g. OrgPrice 99 and Price 69 give Discount
        /// 30; the order request itself requires login.
        /// </summary>
        private async void UpdateQrCode()
        {
            if (SelectMainGoods)
            {
                if (MainGoods is null)
                {
                    return;
                }
                Discount = MainGoods.OrgPrice - MainGoods.Price;

            }
            else
            {
                if (OtherGoods is null)
                {
                    return;
                }
                Discount= OtherGoods.OrgPrice - OtherGoods.Price;
            }
            if (!IsLogin)
            {
                return;
            }
            // Cancelling the old source before creating a new one means a request still queued
            // under the old token is never started; the token is given to Task.Run and is not
            // passed to the payment call.
            if (CancellationTokenSource is not null)
            {
                CancellationTokenSource.Cancel();
            }
            CancellationTokenSource = new System.Threading.CancellationTokenSource();

            IsLoaded = true;
            OrderInfo orderInfo = new OrderInfo();

            if (SelectMainGoods)
            {
                if (MainGoods is null)
                {
                    return;
                }
                orderInfo.GoodsId = MainGoods.Id;
                orderInfo.PayType = payType;

            }
            else
            {
                if (OtherGoods is null)
                {
                    return;
                }
                orderInfo.GoodsId = OtherGoods.Id;
                orderInfo.PayType = payType;
            }
            // Subscription accounts always order with CloudSubscription, whatever pay type is
            // selected.
            if (AppManager.Current.Account.User.AccountType == AccountType.AlicloudSubscription)
            {
                orderInfo.PayType = PayType.CloudSubscription;
            }
            else
            {
                orderInfo.PayType = payType;
            }

            if (string.IsNullOrEmpty(orderInfo.GoodsId))
            {
                return;
            }
            _ = Task.Run(async () =>
            {
                // The returned image is applied on the UI thread, because QRCode is bound to the
                // view.
                var qrCode=await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo, Window);
                UIEx.RunOnUI(() =>
                {
                    QRCode = qrCode.QrcodeImage;
                    IsLoaded = false;
                });
            },CancellationTokenSource.Token);

        }


        /// <summary>
        /// Cycles through the name list in order; with 15 names, the call that uses index 14 resets
        /// the index to 0.
        /// </summary>
        public void UpdateFakerUserName()
        {
            FakerUserName = _fakerUsers[_index];
            _index++;
            if(_index>= _fakerUsers.Length)
            {
                _index = 0;
            }
        }

        protected override void OnUnloaded()
        {
            // Stopping the timer first keeps ExpireDiscount from firing after the popup is gone.
            _countdownTimer?.Stop();
            if (CancellationTokenSource is not null)
            {
                CancellationTokenSource.Cancel();
                CancellationTokenSource.Dispose();
                CancellationTokenSource = null;
            }
            if(Media is not null)
            {
                // Stopping and clearing Source releases the video file; Loaded sets Source again
                // on the next load.
                Media.Stop();
                Media.Source = null;
            }
            PropertyChanged -= MediaVipPopupViewModel_PropertyChanged;
            AppManager.Current.Account.LoginStateChanged -= LoginStateChanged;
        }


        protected override async Task OnLoadedAsync()
        {
            // Removing before adding keeps exactly one handler however many times the popup is
            // loaded.
            PropertyChanged -= MediaVipPopupViewModel_PropertyChanged;
            PropertyChanged += MediaVipPopupViewModel_PropertyChanged;

            AppManager.Current.Account.LoginStateChanged -= LoginStateChanged;
            AppManager.Current.Account.LoginStateChanged += LoginStateChanged;

            // The window stays hidden until the video is ready to avoid showing an empty player.
            Window.Hide();

            await Loaded();

            // ShowDialog blocks until the dialog closes, so it is started from Task.Run and
            // marshalled to the UI thread, letting this method continue.
            Task.Run(() => UIEx.RunOnUI<bool?>(Window.ShowDialog));

            Media.Position = TimeSpan.Zero;
            Media.Play();

            StartCouponCountdown();

            IsEvritra = AppManager.Current.AppInfo.Platform is PublishPlatform.PDFConverterEvritra;

            IsIntermodal = AppManager.Current.AppInfo.Platform is PublishPlatform.PDFConverterEvritra or PublishPlatform.NetpowerPDFH5 or PublishPlatform.NetpowerPDFAndroid;

            IsLogin = AppManager.Current.Account.IsLogin;

            var payTypes = AppManager.Current.Payment.GetAllPayTypes();
            // With several pay types WxPay is preferred if offered, otherwise PayType keeps its
            // current value; with one the single type is used, and with none nothing changes.
            if (payTypes.Length > 1)
            {

                if (payTypes.Any(x => x.PayType == PayType.WxPay))
                {
                    PayType = PayType.WxPay;
                }
            }
            else
            {
                var payType = payTypes.FirstOrDefault();
                if (payType is not null)
                {
                    PayType = payType.PayType;
                }

            }

            var goods = await AppManager.Current.Payment.GetGoodsAsync();
            // The first GeneralSVIP good is fetched again together with the media VIP good; the
            // larger PurchaseItem by its own ordering becomes MainGoods and the smaller
            // OtherGoods. Without a GeneralSVIP good both stay null and UpdateQrCode returns
            // early.
            var mainGood = goods.FirstOrDefault(x => x.VipType == VipType.GeneralSVIP);
            if (mainGood is not null)
            {
                var mainGoodId = mainGood.Id;
                var mediaVipGoodId = ApplicationInformation.GetMediaVIPId();
                var good = await AppManager.Current.Payment.GetGoodsByIdsAsync(new string[] { mainGoodId, mediaVipGoodId });
                var gs = good.Select(g => new PurchaseItem(g)).ToList();

                MainGoods = gs.Max()!;
                MainGoods.Name += "会员";
                OtherGoods = gs.Min()!;
                OtherGoods.Name += "会员";
            }


            // Setting this raises PropertyChanged when the value changes, which runs UpdateQrCode
            // for the main good.
            SelectMainGoods = true;
        }

        /// <summary>
        /// Restarts the coupon timer from the duration given by StartTimeMethod; each tick updates
        /// Countdown and completion runs ExpireDiscount.
        /// </summary>
        private void StartCouponCountdown()
        {
            _countdownTimer?.Stop();

            _countdownTimer = new PDFConverter.Helper.TimeHelper.CountdownTimer();
            _countdownTimer.TimeChanged += remaining => Countdown = remaining;
            _countdownTimer.Completed += ExpireDiscount;

            var timePromotion = TorlavexApp.Instance.StartTimeMethod(0, true);

            Countdown = timePromotion;
            _countdownTimer.Start(timePromotion);
        }

        /// <summary>
        /// Resets both prices to OrgPrice, so UpdateQrCode computes a Discount of 0, clears the
        /// coupon-claimed flag and requests a new code at full price.
        /// </summary>
        private void ExpireDiscount()
        {
            _countdownTimer?.Stop();
            Countdown = TimeSpan.Zero;
            TorlavexApp.Instance.IsCouponClaimed = false;

            if (MainGoods is not null) MainGoods.Price = MainGoods.OrgPrice;
            if (OtherGoods is not null) OtherGoods.Price = OtherGoods.OrgPrice;

            Discount = 0;
            UpdateQrCode();
        }
    }
}
