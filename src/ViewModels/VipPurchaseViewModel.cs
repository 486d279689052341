/*
 * Runs the VIP purchase window. On load it picks a pay method, fills GoodsCollection from the
 * payment service with the highest price first, selects the red-envelope item and starts a coupon
 * countdown. Any later change of selected goods, pay method or login state, or an expired QR
 * order, makes UpdateQrCode create a new QR order. When the countdown completes, TimeCloseMethod
 * puts the red-envelope item back to its original price. On the StaticPdf platform in the "a"
 * group of VIPHongBaoTest_260522, a static open counter lets the second and later counted opens
 * run an envelope-swelling step. That step picks a cheaper goods entry, animates the new discount
 * and writes its price and id onto the red-envelope item.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using DryIoc.ImTools;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI;
using PDFConverter.AppBase;
using PDFConverter.Helper;
using PDFConverter.Helper.TimeHelper;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PDFConverter.ViewModels
{
    public partial class VipPurchaseViewModel : GoodsObservableObjects
    {
        /// <summary>
        /// Static, so all instances share it and it counts opens for the whole process.
        /// OnLoadedAsync increments it with Interlocked: the first counted open gives 1, and the
        /// second gives 2, the first value that enables the envelope swelling.
        /// </summary>
        private static int _openCount = 0;
        /// <summary>
        /// Price of the goods last used for an order or picked by EnvelopeSwelling.
        /// CompleteEnvelopeSwelling copies it onto the red-envelope item.
        /// </summary>
        private decimal Price;
        /// <summary>
        /// Kept per instance, so loading the same view model again does not increment _openCount a
        /// second time.
        /// </summary>
        private bool _hasCountedOpen;

        private bool _isSecondOrLaterOpen;

        /// <summary>
        /// Set in OnLoadedAsync only when the swelling applies and the coupon is already claimed.
        /// CloseEnvelopeSwelling and CompleteEnvelopeSwelling clear it again.
        /// </summary>
        public bool IsSecondOrLaterOpen
        {
            get { return _isSecondOrLaterOpen; }
            set
            {
                _isSecondOrLaterOpen = value;
                OnPropertyChanged(nameof(IsSecondOrLaterOpen));
            }
        }

        private bool _envelopeSwellingEnable;
        /// <summary>
        /// Cleared as soon as EnvelopeSwelling starts, so the step runs once per load. In this
        /// class only LoadEnvelopeSwellingConfig sets it back to true.
        /// </summary>
        public bool EnvelopeSwellingEnable
        {
            get { return _envelopeSwellingEnable; }
            set
            {
                _envelopeSwellingEnable = value;
                OnPropertyChanged(nameof(EnvelopeSwellingEnable));
            }
        }

        private string _discount;
        /// <summary>
        /// Starts as "80" from the constructor. CompleteEnvelopeSwelling replaces it with the
        /// computed EndDiscount.
        /// </summary>
        public string Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                OnPropertyChanged(nameof(Discount));
            }
        }

        private string _beginDiscount;
        public string BeginDiscount
        {
            get { return _beginDiscount; }
            set
            {
                _beginDiscount = value;
                OnPropertyChanged(nameof(BeginDiscount));
            }
        }

        /// <summary>
        /// Placeholder text until ChangeEndDiscountAsync writes the computed amount.
        /// </summary>
        private string _endDiscount = "??";
        public string EndDiscount
        {
            get { return _endDiscount; }
            set
            {
                _endDiscount = value;
                OnPropertyChanged(nameof(EndDiscount));
            }
        }

        private bool _isEndDiscountChanged;
        /// <summary>
        /// ChangeEndDiscountAsync sets this 300 ms before EndDiscount receives its new value.
        /// </summary>
        public bool IsEndDiscountChanged
        {
            get { return _isEndDiscountChanged; }
            set
            {
                _isEndDiscountChanged = value;
                OnPropertyChanged(nameof(IsEndDiscountChanged));
            }
        }

        private int _envelopeSwellingCloseAnimationTrigger;
        /// <summary>
        /// Its value has no meaning of its own. PlayEnvelopeSwellingCloseAnimation increments it,
        /// so every close animation request raises a new PropertyChanged.
        /// </summary>
        public int EnvelopeSwellingCloseAnimationTrigger
        {
            get { return _envelopeSwellingCloseAnimationTrigger; }
            set
            {
                _envelopeSwellingCloseAnimationTrigger = value;
                OnPropertyChanged(nameof(EnvelopeSwellingCloseAnimationTrigger));
            }
        }

        /// <summary>
        /// EnvelopeSwelling waits this long after triggering the close animation before applying
        /// the price. GetEnvelopeSwellingAnimationMilliseconds converts it to milliseconds.
        /// </summary>
        private double _envelopeSwellingAnimationSeconds = 1d;
        public double EnvelopeSwellingAnimationSeconds
        {
            get { return _envelopeSwellingAnimationSeconds; }
            set
            {
                _envelopeSwellingAnimationSeconds = value;
                OnPropertyChanged(nameof(EnvelopeSwellingAnimationSeconds));
            }
        }

        private double _envelopeSwellingAnimationMinScale = 0.01d;
        public double EnvelopeSwellingAnimationMinScale
        {
            get { return _envelopeSwellingAnimationMinScale; }
            set
            {
                _envelopeSwellingAnimationMinScale = value;
                OnPropertyChanged(nameof(EnvelopeSwellingAnimationMinScale));
            }
        }

        [RelayCommand]
        private void CloseEnvelopeSwelling(string obj)
        {
            IsSecondOrLaterOpen = false;
            if (obj == "Coupon")
            {
                FrequencyController.Instance.MarkTriggered("CouponTime");
            }
            CountDownTimeSpanStart();
        }

        [RelayCommand]
        private async Task EnvelopeSwelling()
        {
            EnvelopeSwellingEnable = false;
            try
            {
                // The discount shown is 168 minus the chosen price, formatted with no decimals.
                // For example, a price of 128 gives "40".
                decimal OrgPrice = 168m;
                string[] goodsIds = new[] { "04115", "04116", "04117", "04118" };
                var goodsInfos = await AppManager.Current.Payment.GetGoodsByIdsAsync(goodsIds);
                // Sorting highest price first means later opens get cheaper goods and a larger
                // discount.
                goodsInfos = goodsInfos.OrderByDescending(q => q.Price).ToArray();
                var index = 0;
                // An _openCount of 2 picks index 0 and 3 picks index 1. With four goods, counts
                // from 6 on fall to the random branch.
                if (_openCount - 2 < goodsInfos.Count())
                {
                    index = _openCount - 2;
                }
                else
                {
                    //随机
                    Random rnd = new Random();
                    index = rnd.Next(0, goodsInfos.Count() - 1);
                }

                await ChangeEndDiscountAsync((OrgPrice - goodsInfos[index].Price).ToString("0"));
                // These values are only stored here. CompleteEnvelopeSwelling writes them onto the
                // red-envelope item after both delays.
                Price = goodsInfos[index].Price;
                GoodId = goodsInfos[index].Id;
                await Task.Delay(GetEnvelopeSwellingAmountChangedAnimationMilliseconds());
                PlayEnvelopeSwellingCloseAnimation();
                await Task.Delay(GetEnvelopeSwellingAnimationMilliseconds());
                CompleteEnvelopeSwelling();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Id of the goods chosen by EnvelopeSwelling. It stays empty until that step runs.
        /// </summary>
        private string GoodId = "";

        /// <summary>
        /// Resets the display to its start state: "80" before, "??" after. It also enables the
        /// swelling step for this load.
        /// </summary>
        private async Task LoadEnvelopeSwellingConfig()
        {
            BeginDiscount = "80";
            EndDiscount = "??";
            EnvelopeSwellingEnable = true;
        }

        private async Task ChangeEndDiscountAsync(string value)
        {
            IsEndDiscountChanged = true;
            await Task.Delay(300);
            EndDiscount = value;
        }

        private void PlayEnvelopeSwellingCloseAnimation()
        {
            EnvelopeSwellingCloseAnimationTrigger++;
        }

        private void CompleteEnvelopeSwelling()
        {
            IsSecondOrLaterOpen = false;
            var goods = GoodsCollection.FirstOrDefault(q => q.VipType == VipType.RedEnvelope);
            if (goods == null)
            {
                return;
            }

            goods.Price = Price;
            goods.Id = GoodId;
            SelectedGoods = goods;
            Discount = EndDiscount;
            _ = UpdateQrCode();
        }

        /// <summary>
        /// NaN or infinity falls back to 1000 ms, and negative values clamp to 0. For example, 1.5
        /// seconds gives 1500.
        /// </summary>
        private int GetEnvelopeSwellingAnimationMilliseconds()
        {
            if (double.IsNaN(EnvelopeSwellingAnimationSeconds) || double.IsInfinity(EnvelopeSwellingAnimationSeconds))
            {
                return 1000;
            }

            return Math.Max(0, (int)(EnvelopeSwellingAnimationSeconds * 1000));
        }

        /// <summary>
        /// Fixed delay between showing the new discount and starting the close animation.
        /// </summary>
        private int GetEnvelopeSwellingAmountChangedAnimationMilliseconds()
        {
            //涨幅动画时间
            return 700;
        }

        /// <summary>
        /// Adds four fixed review entries and sets the layout values. ItemWidth 150 replaces the
        /// field default of 180.
        /// </summary>
        public VipPurchaseViewModel()
        {
            CommentItems.Add(new CommentModel()
            {
                AvatorAsk = "pack://application:,,,/Images/VIP/vip_user_icon.png",
                AskContent = "这个永久是付完钱之后，一直可以用吗？",
                AvatorAnswer = "pack://application:,,,/Images/VIP/vip_user_icon1.png",
                AnswerContent = "是的，我都用了好几年了，没有再付过钱，一直新增功能，也没有额外收费。",
            });
            CommentItems.Add(new CommentModel()
            {
                AvatorAsk = "pack://application:,,,/Images/VIP/vip_user_icon2.png",
                AskContent = "转换速度快吗？",
                AvatorAnswer = "pack://application:,,,/Images/VIP/vip_user_icon3.png",
                AnswerContent = "还挺快的，我觉得比很多都快，网上很多都有广告，还会往电脑里面装很多垃圾软件和病毒，这个很干净很放心。",
            });
            CommentItems.Add(new CommentModel()
            {
                AvatorAsk = "pack://application:,,,/Images/VIP/vip_user_icon4.png",
                AskContent = "买了会员后，会不会有问题没人搭理？",
                AvatorAnswer = "pack://application:,,,/Images/VIP/vip_user_icon5.png",
                AnswerContent = "之前用久了忘记会员账号，直接扫软件内的二维码在公众号找客服，立马就有人回复很快就给我找回了，有耐心人也热情，挺好的。",
            });
            CommentItems.Add(new CommentModel()
            {
                AvatorAsk = "pack://application:,,,/Images/VIP/vip_user_icon6.png",
                AskContent = "会员买了之后可以几台设备用呢？",
                AvatorAnswer = "pack://application:,,,/Images/VIP/vip_user_icon7.png",
                AnswerContent = "没看到有限制，我工作有几台电脑，目前共用一个会员都没有限制，都能同时用。",
            });

            if (AppManager.Current.ABTest.IsRole("PriceTest_1023", "b") && ApplicationInformation.Platform == PublishPlatform.ValsaLin)
            {
                ItemWidth = 150;
                Manager = new Thickness(0, 0, 10, 0);
            }
            else
            {
                ItemWidth = 150;
                Manager = new Thickness(0, 0, 10, 0);
            }
            // Same starting text as BeginDiscount in LoadEnvelopeSwellingConfig.
            Discount = "80";
        }

        #region 测试
        public override string WindowName => "Vip特权购买";
        public override string Version => AppManager.Current.AppInfo.Version;


        #endregion

        #region 字段
        [ObservableProperty]
        private ObservableCollection<PurchaseItem> goodsCollection = new ObservableCollection<PurchaseItem>();//支付商品集合

        [ObservableProperty]
        private ObservableCollection<CommentModel> commentItems = new ObservableCollection<CommentModel>();
        #endregion

        #region 属性
        [ObservableProperty]
        private bool isLogin;//是否已登录

        [ObservableProperty]
        private PurchaseItem selectedGoods;//当前支付的商品。

        [ObservableProperty]
        private PayType selectedPayType;//支付方式

        [ObservableProperty]
        private TimeSpan countDownTimeSpan;//倒计时
        #endregion

        [ObservableProperty]
        private bool isUseCoupon = true;


        [ObservableProperty]
        private double itemWidth = 180;

        #region 方法

        /// <summary>
        /// Unlike the hand-written properties above, this one raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public bool TimeOver { get { return _TimeOver; } set { if (_TimeOver != value) { _TimeOver = value; OnPropertyChanged("TimeOver"); } } }

        private bool _TimeOver;




        #endregion


        [ObservableProperty]
        private bool isShowProgressBar;//是否显示进度条
        [ObservableProperty]
        private decimal discountAmount;//优惠额度
        [RelayCommand]
        private async Task ContactUsAsync()
        {
            await LimitToastHelp.ShowWXServerAsync();
        }
        [ObservableProperty]
        private bool isEvritraIntermodal;//联想电脑购买会员流程不一样
        [RelayCommand]
        private async Task Login()
        {
            await AppManager.Current.Account.LoginAsync(Window);
        }
        [RelayCommand]
        private void Close()
        {
            Window?.Close();
            _dispatcherTimer?.Stop();

        }
        [ObservableProperty]
        private bool isLoading;//加载数据时加载动画
        [ObservableProperty]
        private bool isIntermodal;//判断是否是联想OEM平台
        [ObservableProperty]
        private ImageSource qRCode;//付款二维码
        [ObservableProperty]
        private Thickness manager;//单独处理联想OEMVIP购买窗口UI
        /// <summary>
        /// LoadedCountdownTimer replaces this on every countdown start. Close and OnUnloaded stop
        /// whichever timer is current.
        /// </summary>
        private CountdownTimer _dispatcherTimer;
        //选择商品
        [RelayCommand]
        private async Task SelectGoodsAsync()
        {
            if (SelectedGoods != null)
                await UpdateQrCode();
        }

        protected override void OnUnloaded()
        {
            UnRegistEvent();
            this._dispatcherTimer?.Stop();
        }

        private void RegistEvent()
        {
            this.PropertyChanged += VipPurchaseViewModel_PropertyChanged;
            AppManager.Current.Payment.AutoQueryQrcodePayStateExpired += Payment_AutoQueryQrcodePayStateExpired;
            AppManager.Current.Account.LoginStateChanged += LoginStateChanged;
        }

        private void UnRegistEvent()
        {
            this.PropertyChanged -= VipPurchaseViewModel_PropertyChanged;
            AppManager.Current.Payment.AutoQueryQrcodePayStateExpired -= Payment_AutoQueryQrcodePayStateExpired;
            AppManager.Current.Account.LoginStateChanged -= LoginStateChanged;
        }

        protected override async Task OnLoadedAsync()
        {
            IsLoading = true;
            _dispatcherTimer = new CountdownTimer();
            TorlavexApp.Instance.StartTimeMethod(0, true);
            if (!_hasCountedOpen
                && AppManager.Current.AppInfo.Platform == PublishPlatform.StaticPdf
                && AppManager.Current.ABTest.IsRole("VIPHongBaoTest_260522", "a"))
            {
                _hasCountedOpen = true;
                // Interlocked because the counter is shared by every instance. The result is true
                // from the second counted open on.
                bool shouldShowEnvelopeSwelling = Interlocked.Increment(ref _openCount) >= 2;

                if (shouldShowEnvelopeSwelling)
                {
                    await LoadEnvelopeSwellingConfig();
                }

                // The overlay shows only if the coupon is already claimed. Otherwise the countdown
                // starts right away.
                IsSecondOrLaterOpen = shouldShowEnvelopeSwelling && TorlavexApp.Instance.IsCouponClaimed;
                if (!IsSecondOrLaterOpen)
                {
                    CountDownTimeSpanStart();
                }
            }
            else
            {
                CountDownTimeSpanStart();
            }


            // Removing first keeps exactly one subscription per event when the view loads more
            // than once. Removing a handler that was never attached does nothing.
            UnRegistEvent();
            RegistEvent();
            // IsIntermodal is true for four platforms. IsEvritraIntermodal is true for StaticPdf
            // alone.
            IsIntermodal = AppManager.Current.AppInfo.Platform == PublishPlatform.ValsaLin
                   || AppManager.Current.AppInfo.Platform == PublishPlatform.StaticPdf
                   || AppManager.Current.AppInfo.Platform == PublishPlatform.EvritraPdf
                   || AppManager.Current.AppInfo.Platform == PublishPlatform.EvritraPdf2;
            IsEvritraIntermodal = AppManager.Current.AppInfo.Platform == PublishPlatform.StaticPdf;
            IsLogin = AppManager.Current.Account.IsLogin;
            try
            {
                var payTypes = AppManager.Current.Payment.GetAllPayTypes();
                // Wx is preferred when the service offers it; otherwise the first returned pay
                // type is used.
                if (payTypes.Any(p => p.PayType == PayType.Wx))
                {
                    SelectedPayType = PayType.Wx;
                }
                else
                {
                    SelectedPayType = payTypes.FirstOrDefault().PayType;
                }

                var goodsArray = await AppManager.Current.Payment.GetGoodsAsync();

                // Goods are ordered highest price first. Red-envelope goods are built with both
                // PurchaseItem flags true and all other goods with both false.
                goodsArray.OrderByDescending(g => g.Price).ToArray().ForEach(g =>
                {
                    if (g.VipType == VipType.RedEnvelope)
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

                UIEx.RunOnUI(() =>
                {
                    IsUseCoupon = true;
                    // Because handlers are already attached, this assignment reaches UpdateQrCode.
                    // If there are no red-envelope goods it is null, and UpdateQrCode returns
                    // early.
                    SelectedGoods = GoodsCollection.FirstOrDefault(x => x.VipType == VipType.RedEnvelope);
                });
            }
            catch (Exception ex)
            {
                // Load failures are reported to analysis, and IsLoading is still cleared
                // afterwards.
                AppManager.Current.Analysis.SendExceptionEvent(ex);
            }
            IsLoading = false;
        }
        /// <summary>
        /// 获取剩余时间
        /// </summary>
        /// <param name="timeSpan"></param>
        private void LoadedCountdownTimer(TimeSpan timeSpan)
        {
            // Zero remaining time marks TimeOver immediately and starts no timer.
            if (timeSpan == TimeSpan.Zero)
            {
                CountDownTimeSpan = TimeSpan.Zero;
                TimeOver = true;
                return;
            }
            // A fresh timer for each start, so handlers from an earlier countdown are not attached
            // to it.
            _dispatcherTimer = new CountdownTimer();

            _dispatcherTimer.TimeChanged += remaining =>
            {
                CountDownTimeSpan = remaining;
            };
            // IsCouponClaimed is cleared before TimeCloseMethod, because that method reverts
            // prices only when the coupon is not claimed.
            _dispatcherTimer.Completed += () =>
            {
                CountDownTimeSpan = TimeSpan.Zero;
                TimeOver = true;
                TorlavexApp.Instance.IsCouponClaimed = false;
                TimeCloseMethod();
            };
            _dispatcherTimer.Start(timeSpan);
            TimeOver = false;
        }

        /// <summary>
        /// 倒计时结束执行方法
        /// </summary>
        public async void TimeCloseMethod()
        {
            if (!TorlavexApp.Instance.IsCouponClaimed)
            {
                var item = GoodsCollection.FirstOrDefault(e => e.VipType == VipType.RedEnvelope);
                if (item == null)
                {
                    return;
                }
                // 隐藏优惠券区域
                IsUseCoupon = false;
                // 恢复原价，清除红包状态
                item.Price = item.OrgPrice;
                item.Recommended = false;
                item.IsShowTag = false;
                DiscountAmount = decimal.Zero;
                SelectedGoods = item;

                await UpdateQrCode();
            }
        }

        private void CountDownTimeSpanStart()
        {
            var time = TorlavexApp.Instance.StartTimeMethod(0, true);
            LoadedCountdownTimer(time);
        }

        private async void VipPurchaseViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedGoods) || e.PropertyName == nameof(SelectedPayType))
            {
                await UpdateQrCode();
            }
        }

        private async void LoginStateChanged(object sender, EventArgs e)
        {
            IsLogin = AppManager.Current.Account.IsLogin;
            await UpdateQrCode();
        }

        private async void Payment_AutoQueryQrcodePayStateExpired(object sender, PayArgs e)
        {
            await UpdateQrCode();
        }
        private void UpdateDiscountAmount()
        {
            var RedEnvelope = GoodsCollection.FirstOrDefault(p => p.VipType == VipType.RedEnvelope);
            if (RedEnvelope != null)
            {
                DiscountAmount = RedEnvelope.OrgPrice - RedEnvelope.Price;
            }
        }

        private async Task UpdateQrCode()
        {
            try
            {
                IsShowProgressBar = true;
                if (SelectedGoods == null)
                {
                    IsShowProgressBar = false;
                    return;
                }
                // Runs before the login check, so logged-out users still see the discount.
                UpdateDiscountAmount();
                if (!AppManager.Current.Account.IsLogin)
                {
                    IsShowProgressBar = false;
                    return;
                }

                var orderInfo = new OrderInfo();
                orderInfo.GoodsId = SelectedGoods.Id;
                orderInfo.Price = SelectedGoods.Price;
                // ValsaLin accounts always pay with PayType.ValsaLin, whatever method is selected.
                if (AppManager.Current.Account.User.AccountType == AccountType.ValsaLin)
                {
                    orderInfo.PayType = PayType.ValsaLin;
                }
                else
                {
                    orderInfo.PayType = SelectedPayType;
                }

                // Keeps Price equal to the price of the order being created.
                Price = SelectedGoods.Price;
                var qrCodeResult = await AppManager.Current.Payment.CreateQrcodeOrderAsync(orderInfo, Window);
                QRCode = qrCodeResult.QrcodeImage;
                IsShowProgressBar = false;
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsShowProgressBar = false;
            }
        }

    }
}
