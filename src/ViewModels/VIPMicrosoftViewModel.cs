/*
 * Runs a purchase window for three Microsoft Store goods (month, year and perpetual) alongside a
 * discount countdown. When LoadedCommand fires, Loaded logs an analytics event and starts a
 * CountdownTimer whose length comes from TorlavexApp.Instance.StartTimeMethod(). It then fetches
 * the three goods by their store IDs, sorts them by price and routes each one into its own bound
 * property. When the countdown completes, ExpireDiscount hides the discount and rewrites the Price
 * of each loaded good to its OrgPrice. BuyCommand maps a button parameter to one of those goods
 * and passes an order with the MicrosoftStore pay type, along with the base class's Window, to the
 * shared payment service.
 */
using CommunityToolkit.Mvvm.Input;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI.Mvvm;
using Newtonsoft.Json;
using PDFConverter.Helper.TimeHelper;
using PDFConverter.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PDFConverter.ViewModels
{
    public class VIPMicrosoftViewModel : Torlavex.AppBase.Pay.GoodsWindowVm
    {
        /// <summary>
        /// Starts true so the discount shows before any countdown runs; StartCouponCountdown sets
        /// it true again and ExpireDiscount sets it false.
        /// </summary>
        private bool isDiscountVisible = true;
        public override string WindowName => "微软Vip特权购买";

        /// <summary>
        /// Kept in a field so that a restart, a window close or an expiry can stop the running
        /// timer; StartCouponCountdown replaces it on each call.
        /// </summary>
        private CountdownTimer _countdownTimer;

        #region UI绑定属性
        public bool IsDiscountVisible
        {
            get { return isDiscountVisible; }
            set { isDiscountVisible = value; OnPropertyChanged(nameof(IsDiscountVisible)); }
        }

        /// <summary>
        /// Remaining discount time: each TimeChanged tick pushes a new value, and ExpireDiscount
        /// sets it to zero.
        /// </summary>
        private TimeSpan countDownTimeSpan;
        public TimeSpan CountDownTimeSpan
        {
            get { return countDownTimeSpan; }
            set { countDownTimeSpan = value; OnPropertyChanged(nameof(CountDownTimeSpan)); }
        }

        /// <summary>
        /// Made visible at the start of LoadGoodsAsync and collapsed at its end, whether the fetch
        /// succeeded or not.
        /// </summary>
        private Visibility _LoadingMaskVisibility;
        public Visibility LoadingMaskVisibility
        {
            get => _LoadingMaskVisibility;
            set { _LoadingMaskVisibility = value; OnPropertyChanged(nameof(LoadingMaskVisibility)); }
        }

        /// <summary>
        /// The month, year and perpetual slots are filled only by UpdateGoods, matched on store ID;
        /// ExpireDiscount may later overwrite their Price.
        /// </summary>
        private GoodsInfo monthGoodsInfo;
        public GoodsInfo MonthGoodsInfo
        {
            get => monthGoodsInfo;
            set { monthGoodsInfo = value; OnPropertyChanged(nameof(MonthGoodsInfo)); }
        }

        private GoodsInfo yearGoodsInfo;
        public GoodsInfo YearGoodsInfo
        {
            get => yearGoodsInfo;
            set { yearGoodsInfo = value; OnPropertyChanged(nameof(YearGoodsInfo)); }
        }

        private GoodsInfo perpetualGoodsInfo;
        public GoodsInfo PerpetualGoodsInfo
        {
            get => perpetualGoodsInfo;
            set { perpetualGoodsInfo = value; OnPropertyChanged(nameof(PerpetualGoodsInfo)); }
        }
        #endregion

        #region 命令
        public ICommand LoadedCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand BuyCommand { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// Only wires the commands; no goods are fetched until LoadedCommand runs.
        /// </summary>
        public VIPMicrosoftViewModel()
        {
            LoadedCommand = new RelayCommand(Loaded);
            CloseCommand = new RelayCommand<Window>(CloseWindowMethod);
            BuyCommand = new RelayCommand<string>(BuyCommandMethod);
        }
        #endregion

        #region 方法区域
        /// <summary>
        /// Starts from SelectedGoods?.Id, which is null when nothing is selected, and lets the
        /// parameter override it: "13" picks the perpetual good, "3" the year good and "1" the
        /// month good; any other value keeps the selection. The overrides read .Id directly, so the
        /// matching slot must already have been filled by UpdateGoods.
        /// </summary>
        private async void BuyCommandMethod(string obj)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("OpenMicrosoftVip", "软商品界面", "点击购买", "", "");
            string GoodsId = SelectedGoods?.Id;

            if (obj == "13")
                GoodsId = PerpetualGoodsInfo.Id;

            if (obj == "3")
                GoodsId = YearGoodsInfo.Id;

            if (obj == "1")
                GoodsId = MonthGoodsInfo.Id;

            // The order carries only the pay type and the goods id chosen above.
            await AppManager.Current.Payment.OpenPayWindowAsync(new Torlavex.AppBase.OrderInfo
            {
                PayType = Torlavex.Models.App.PayType.MicrosoftStore,
                GoodsId = GoodsId

            }, Window);

        }

        /// <summary>
        /// Stops the timer before closing so no tick or Completed handler runs against a closed
        /// window; both calls tolerate a null argument or a missing timer.
        /// </summary>
        public void CloseWindowMethod(Window window)
        {
            _countdownTimer?.Stop();
            window?.Close();
        }

        /// <summary>
        /// The countdown is started before the goods are awaited, so the timer is already running
        /// while the mask covers the loading goods.
        /// </summary>
        public async void Loaded()
        {
            BelviLixAnalysisManager.TrackCustomEventReport("OpenMicrosoftVip", "软商品界面", "打开界面", "", "");
            StartCouponCountdown();

            await LoadGoodsAsync();

        }

        /// <summary>
        /// The old timer is stopped before it is replaced, so repeated Loaded calls leave only the
        /// newest timer updating CountDownTimeSpan.
        /// </summary>
        private void StartCouponCountdown()
        {
            // 初始化优惠券倒计时（2小时）
            _countdownTimer?.Stop();
            _countdownTimer = new CountdownTimer();
            _countdownTimer.TimeChanged += (remaining) =>
            {
                // 同步更新异步属性
                CountDownTimeSpan = remaining;
            };
            // When the countdown finishes, ExpireDiscount reverts the goods to their original
            // prices.
            _countdownTimer.Completed += ExpireDiscount;

            var dx = TorlavexApp.Instance.StartTimeMethod();
            // Set at once so the UI shows the starting value before the first tick arrives.
            CountDownTimeSpan = dx;
            IsDiscountVisible = true;
            _countdownTimer.Start(dx);
        }

        /// <summary>
        /// Besides updating this window, this clears the app-wide IsCouponClaimed flag on
        /// TorlavexApp.Instance.
        /// </summary>
        private void ExpireDiscount()
        {
            // 优惠过期时的处理
            _countdownTimer?.Stop();
            CountDownTimeSpan = TimeSpan.Zero;

            TorlavexApp.Instance.IsCouponClaimed = false; // 优惠过期时重置领取状态
            IsDiscountVisible = false; // 隐藏优惠

            // Each good is changed in place, but assigning it back through the setter raises
            // PropertyChanged, so bindings such as MonthGoodsInfo.Price re-read. For example, a
            // good with Price 19.9 and OrgPrice 39.9 ends up showing 39.9.
            MonthGoodsInfo = SetOriginalPrice(MonthGoodsInfo);
            YearGoodsInfo = SetOriginalPrice(YearGoodsInfo);
            PerpetualGoodsInfo = SetOriginalPrice(PerpetualGoodsInfo);
        }

        // 将价格设置为原价（OrgPrice）
        private static GoodsInfo? SetOriginalPrice(GoodsInfo? goodsInfo)
        {
            // A slot that UpdateGoods has not filled yet stays null; it is not created.
            if (goodsInfo is null) return goodsInfo;

            goodsInfo.Price = goodsInfo.OrgPrice; // 将当前价格设为原价
            return goodsInfo;
        }

        /// <summary>
        /// The three store IDs requested from the payment service; UpdateGoods matches these same
        /// literals, so the two lists must change together.
        /// </summary>
        public string[] GetItemPriceById()
        {
            return [
                "9NZF959DKL3L",
                "9NS6DD1H4ZM6",
                "9P8ZB72WTD5V",
            ];
        }

        /// <summary>
        /// Skipped in the designer. Demo goods are shown first as placeholders during the fetch. On
        /// any exception they are shown again and the fetched list is not applied. The loading flag
        /// and mask are cleared after the try/catch on both paths.
        /// </summary>
        protected async override Task LoadGoodsAsync()
        {
            if (IsInDesignMode) return;

            LoadingMaskVisibility = Visibility.Visible;

            IsGoodsLoading = true;

            try
            {
                ShowDemoGoods();

                var list = await AppManager.Current.Payment.GetGoodsByIdsAsync(GetItemPriceById());

                // Sorted by Price from high to low: prices 99, 39 and 19 stay in that order, and
                // the 99 good becomes SelectedGoods.
                list = list.OrderByDescending(p => p.Price).ToArray();

                // Fills the three named slots from the same sorted array.
                UpdateGoods(ref list);

                // Clearing first replaces the demo placeholders rather than adding to them.
                GoodsCollection.Clear();
                foreach (var item in list)
                {
                    GoodsCollection.Add(item);
                }

                // Null if the service returned no goods.
                SelectedGoods = GoodsCollection.FirstOrDefault();
            }
            catch
            {
                ShowDemoGoods();
            }

            IsGoodsLoading = false;

            LoadingMaskVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// IDs outside the three known ones are ignored. If an ID appears twice, the later entry
        /// wins. The array is passed by ref but is never reassigned.
        /// </summary>
        protected void UpdateGoods(ref GoodsInfo[] array)
        {

            foreach (var goodsInfo in array)
            {
                switch (goodsInfo.Id)
                {
                    case "9NZF959DKL3L":
                        MonthGoodsInfo = goodsInfo;
                        break;
                    case "9NS6DD1H4ZM6":
                        YearGoodsInfo = goodsInfo;
                        break;
                    case "9P8ZB72WTD5V":
                        PerpetualGoodsInfo = goodsInfo;
                        break;
                    default: break;
                }
            }
        }


        #endregion
    }
}
