/*
 * Backs an overseas VIP purchase dialog with a discount countdown and three goods slots:
 * permanent, one year and one month. The constructor starts the countdown, wires BuyCommand and
 * starts LoadDataAsync without awaiting it. OnLoadedAsync restarts the countdown, and both
 * OnUnloaded and Close stop it. When the countdown completes, TimeCloseMethod hides the discount,
 * clears the app-wide coupon flag and copies each good's OrgPrice into Price_Good1 to Price_Good3.
 * BuyMethod builds a PayPal order for the chosen slot while the loading mask is shown. Close stops
 * the timer and then calls CloseAction, if one was set.
 */
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Torlavex.Models.App;
using NLog;
using PDFConverter.Helper.TimeHelper;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PDFConverter.ViewModels
{
    public class VipOverseasEditionViewModel : GoodsObservableObjects, IDialogResultable<bool>
    {
        #region 支付窗口VM重写
        public override string WindowName => "海外VIP购买页面";
        #endregion

        #region 时间
        /// <summary>
        /// Kept in a field so that a restart, an unload, a close or an expiry can stop the running
        /// timer.
        /// </summary>
        private CountdownTimer _countDownTimer;
        #endregion
        #region 关闭窗口按钮
        /// <summary>
        /// Created on first read of CloseCommand and reused after that.
        /// </summary>
        private RelayCommand _closeCommand;
        #endregion

        /// <summary>
        /// Read through null-conditional access by BuyMethod and TimeCloseMethod, so an empty slot
        /// gives a null GoodsId or a null price rather than an exception.
        /// </summary>
        GoodsInfo? Good_Permanent, Good_OneYear, Good_OneMonth;

        #region 字段区域
        private ICommand _buyCommand;
        private string _goodsUnit;
        /// <summary>
        /// On expiry Price_Good1 takes the permanent good's OrgPrice, Price_Good2 the one-year
        /// good's and Price_Good3 the one-month good's.
        /// </summary>
        private decimal? _priceGood1;
        private decimal? _priceGood2;
        private decimal? _priceGood3;

        private TimeSpan _countDownTimeSpan;

        /// <summary>
        /// Starts true; CountDownTimeSpanStart sets it true and TimeCloseMethod sets it false.
        /// </summary>
        private bool _isDiscountVisible = true;

        private Visibility _loadingMaskVisibility;
        #endregion
        #region 属性区域
        /// <summary>
        /// 购买
        /// </summary>
        public ICommand BuyCommand { get => _buyCommand; set { _buyCommand = value; OnPropertyChanged(nameof(BuyCommand)); } }
        /// <summary>
        /// 商品单位
        /// </summary>
        public string GoodsUnit { get => _goodsUnit; set { _goodsUnit = value; OnPropertyChanged(nameof(GoodsUnit)); } }
        /// <summary>
        /// 商品元素1
        /// </summary>
        public decimal? Price_Good1 { get => _priceGood1; set { _priceGood1 = value; OnPropertyChanged(nameof(Price_Good1)); } }
        /// <summary>
        /// 商品元素2
        /// </summary>
        public decimal? Price_Good2 { get => _priceGood2; set { _priceGood2 = value; OnPropertyChanged(nameof(Price_Good2)); } }

        /// <summary>
        /// 商品元素3
        /// </summary>
        public decimal? Price_Good3 { get => _priceGood3; set { _priceGood3 = value; OnPropertyChanged(nameof(Price_Good3)); } }

        /// <summary>
        /// 优惠活动
        /// </summary>
        public bool IsDiscountVisible { get => _isDiscountVisible; set { _isDiscountVisible = value; OnPropertyChanged(nameof(IsDiscountVisible)); } }

        /// <summary>
        /// 遮罩层
        /// </summary>
        public Visibility LoadingMaskVisibility { get => _loadingMaskVisibility; set { _loadingMaskVisibility = value; OnPropertyChanged(nameof(LoadingMaskVisibility)); } }

        /// <summary>
        /// 时间
        /// </summary>
        public TimeSpan CountDownTimeSpan { get => _countDownTimeSpan; set { _countDownTimeSpan = value; OnPropertyChanged(nameof(CountDownTimeSpan)); } }




        #endregion
        #region 可选字段
        /// <summary>
        /// Result and CloseAction satisfy HandyControl's IDialogResultable&lt;bool&gt;; Close calls
        /// CloseAction only when it is not null.
        /// </summary>
        public bool Result { get; set; }
        public Action? CloseAction { get; set; }
        public Window? ParentWindow { get; set; }


        #endregion
        /// <summary>
        /// 关闭
        /// </summary>
        public ICommand CloseCommand => _closeCommand ??= new(Close);
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public VipOverseasEditionViewModel()
        {
            // The countdown starts here and again in OnLoadedAsync; since CountDownTimeSpanStart
            // stops the previous timer first, only the latest one runs.
            CountDownTimeSpanStart();

            BuyCommand = new RelayCommand<string>(BuyMethod);
            // The returned task is discarded, so construction does not wait for the load.
            _ = LoadDataAsync();
        }

        /// <summary>
        /// Shows the mask and then maps the parameter to a slot: "1" is one month, "12" is one year
        /// and "13" is permanent. For example, "12" sets GoodsId to Good_OneYear?.Id. Any other
        /// value hides the mask again and returns without building an order.
        /// </summary>
        private async void BuyMethod(string type)
        {
            LoadingMaskVisibility = Visibility.Visible;
            var s = new OrderInfo
            {
                PayType = PayType.PayPal
            };
            switch (type)
            {
                case "1": s.GoodsId = Good_OneMonth?.Id; break;
                case "12": s.GoodsId = Good_OneYear?.Id; break;
                case "13": s.GoodsId = Good_Permanent?.Id; break;
                default:
                    LoadingMaskVisibility = Visibility.Collapsed;
                    return;
            }
            try
            {
            }
            finally
            {
                // Hides the mask after every mapped type, matching the early reset in the default
                // branch.
                LoadingMaskVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Restarts the countdown on each load, re-reading its length from StartTimeMethod.
        /// </summary>
        protected async override Task OnLoadedAsync()
        {
            CountDownTimeSpanStart();
        }

        public async Task LoadDataAsync()
        {

        }
        #endregion

        #region 方法区域
        protected override void OnUnloaded()
        {
            // Stops ticks once the view is gone, so CountDownTimeSpan is no longer updated.
            _countDownTimer?.Stop();
        }


        private void Close()
        {
            // The timer is stopped before CloseAction runs, so no tick or expiry handler fires
            // while the dialog closes.
            _countDownTimer?.Stop();
            CloseAction?.Invoke();
        }


        /// <summary>
        /// Same sequence as the Microsoft window's countdown: stop the old timer, subscribe to the
        /// new one, show the starting value, then start.
        /// </summary>
        private void CountDownTimeSpanStart()
        {
            // 初始化优惠券倒计时（2小时）
            _countDownTimer?.Stop();
            _countDownTimer = new CountdownTimer();
            _countDownTimer.TimeChanged += (remaining) =>
            {
                // 同步更新异步属性
                CountDownTimeSpan = remaining;
            };
            _countDownTimer.Completed += TimeCloseMethod;

            var dx = TorlavexApp.Instance.StartTimeMethod();
            CountDownTimeSpan = dx;
            IsDiscountVisible = true;
            _countDownTimer.Start(dx);
        }

        /// <summary>
        /// 时间到了关闭方法
        /// </summary>
        private void TimeCloseMethod()
        {
            // 优惠过期时的处理
            _countDownTimer?.Stop();
            // Zero is set explicitly, so the display ends at zero rather than at whatever the last
            // tick reported.
            CountDownTimeSpan = TimeSpan.Zero;

            // The coupon flag lives on TorlavexApp.Instance, so this reset is shared app-wide and
            // not limited to this dialog.
            TorlavexApp.Instance.IsCouponClaimed = false; // 优惠过期时重置领取状态
            IsDiscountVisible = false; // 隐藏优惠
            Price_Good1 = Good_Permanent?.OrgPrice;
            Price_Good2 = Good_OneYear?.OrgPrice;
            Price_Good3 = Good_OneMonth?.OrgPrice;
        }
        #endregion
    }
}
