using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DryIoc.ImTools;
using Torlavex.AppBase;
using Torlavex.Models.App;
using Torlavex.UI;
using PDFConverter.LimitToast;
using PDFConverter.Models;
using PDFConverter.Views.SecondaryWindow.NetPay;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace PDFConverter.ViewModels
{
    public partial class VIPSEMProductsViewModel : GoodsObservableObjects
    {
        public override string WindowName => "会员中心";

        public override string Version => AppManager.Current.AppInfo.Version;

        [ObservableProperty]
        ObservableCollection<PurchaseItem> goodsCollection = [];

        [ObservableProperty]
        ObservableCollection<CommentModel> commentItems = [];

        [ObservableProperty]
        bool isLogin;

        [ObservableProperty]
        PurchaseItem selectedGoods;

        [ObservableProperty]
        PayType selectedPayType;

        [ObservableProperty]
        TimeSpan countDownTimeSpan;

        [RelayCommand]
        async Task ContactUsAsync()
        {
            await LimitToastHelp.ShowWXServerAsync();
        }

        [RelayCommand]
        async Task Login()
        {
            await AppManager.Current.Account.LoginAsync(null);
        }

        [ObservableProperty]
        bool isShowProgressBar;

        [ObservableProperty]
        bool isUseCoupon = true;

        [ObservableProperty]
        decimal discountAmount;

        [ObservableProperty]
        bool isEvritraIntermodal;

        [ObservableProperty]
        bool isLoading;

        private string expireDate;

        private int vipListSelectIndex;

        [ObservableProperty]
        bool isIntermodal;

        [ObservableProperty]
        ImageSource qRCode;

        [ObservableProperty]
        double itemWidth = 180;

        [ObservableProperty]
        Thickness manager;

        [RelayCommand]
        private void Close()
        {
            Window?.Close();
        }
        [RelayCommand]
        private async Task SelectGoodsAsync()
        {
            if (SelectedGoods != null)
            {
                await UpdateQrCode();
            }
               
        }

        protected override void OnUnloaded()
        {
            UnRegistEvent();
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

        public string ExpireDate
        {
            get
            {
                return expireDate;
            }
            set
            {
                expireDate = value;
                OnPropertyChanged(nameof(ExpireDate));
            }
        }

        private string bDSEMHeaderStr;
        public string BDSEMHeaderStr
        {
            get
            {
#if SMBWin
                bDSEMHeaderStr = "办公室会员中心";
#else
                bDSEMHeaderStr = "会员中心";
#endif
                return bDSEMHeaderStr;
            }
            set
            {
                bDSEMHeaderStr = value;
                OnPropertyChanged(nameof(BDSEMHeaderStr));
            }
        }

        protected override async Task OnLoadedAsync()
        {
            IsLoading = true;
            UnRegistEvent();
            RegistEvent();
            //开启倒计时
            CountDownTimeSpanStart();
            IsIntermodal = AppManager.Current.AppInfo.Platform == Torlavex.Models.App.PublishPlatform.Intermodal || AppManager.Current.AppInfo.Platform == Torlavex.Models.App.PublishPlatform.Evritra;
            IsEvritraIntermodal = AppManager.Current.AppInfo.Platform == Torlavex.Models.App.PublishPlatform.Evritra;
            IsLogin = AppManager.Current.Account.IsLogin;

            try
            {
                //判断有支付宝就直接选择支付宝
                var pays = AppManager.Current.Payment.GetAllPayTypes();
                if (pays.Any(p => p.PayType == PayType.Alipay))
                {
                    SelectedPayType = PayType.Alipay;
                }
                else
                {
                    SelectedPayType = pays.FirstOrDefault().PayType;
                }
                #region 支付宝显示会员商品
                var goods = (await AppManager.Current.Payment.GetGoodsAsync()).OrderByDescending(g => g.Price).ToArray();
                goods.ForEach(g => 
                {
                    if (g.VipType == VipType.Vip6)
                    {
                        UIEx.RunOnUI(() => { GoodsCollection.Add(new PurchaseItem(g, true, true)); });
                    }
                    else
                    {
                        UIEx.RunOnUI(() => { GoodsCollection.Add(new PurchaseItem(g, false, false)); });
                    }
                });

 
                UIEx.RunOnUI(() => {
                    IsUseCoupon = true;
                    SelectedGoods = this.GoodsCollection.FirstOrDefault(x => x.VipType == VipType.Vip6);
                });
            }
            catch (Exception exc)
            {
                AppManager.Current.Analysis.SendExceptionEvent(exc);
            }
            IsLoading = false;
        }

        private void CountDownTimeSpanStart()
        {
            this.CountDownTimeSpan = TimeSpan.FromHours(12);
            DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.DataBind, CountDownCallback, Dispatcher.CurrentDispatcher);
            timer.Start();
        }

        private void CountDownCallback(object sender, EventArgs e)
        {
            var source = sender as DispatcherTimer;
            if (source != null)
            {
                CountDownTimeSpan = CountDownTimeSpan.Subtract(source.Interval);
            }
            if (CountDownTimeSpan.TotalSeconds <= 0)
            {
                CountDownTimeSpan = TimeSpan.FromHours(12);
            }
        }

        private async void VipPurchaseViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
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
            //二维码过期，重新生成支付二维码
            await UpdateQrCode();
        }

        private async Task UpdateQrCode()
        {
            this.IsShowProgressBar = true;

            if (SelectedGoods == null)
            {
                return;
            }
            DiscountAmount = ((decimal)SelectedGoods.OrgPrice - SelectedGoods.Price);
            if (AppManager.Current.Account.IsLogin == false)
            {
                return;
            }
            
            OrderInfo order = new OrderInfo();
            order.GoodsId = SelectedGoods.Id;
            order.PayType = PayType.Aggregation;
            if (AppManager.Current.Account.User.AccountType == AccountType.DMUser)
            {
                order.PayType = PayType.Evritra;
            }
            var orderInfo = await AppManager.Current.Payment.CreateQrcodeOrderAsync(order, Window);
            QRCode = orderInfo.QrcodeImage;

            this.IsShowProgressBar = false;
        }
        #endregion
    }
}
