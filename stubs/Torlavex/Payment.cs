// Stands in for the maker's framework (Torlavex): the payment service and the goods window's view
// model base. The maker's billing servers can't be had: goods come only from the app's local goods
// config, no order gets a payment QR code, and nothing is ever paid (PayEvent is never raised).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Torlavex.AppBase.Common;
using Torlavex.Models.App;

namespace Torlavex.AppBase
{
    /// <summary>One product on sale.</summary>
    public class GoodsInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal OrgPrice { get; set; }
        public VipType VipType { get; set; }
    }

    /// <summary>A product as the app's embedded goods config describes it.</summary>
    public class GoodsConfigItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal OrgPrice { get; set; }
        public VipType VipType { get; set; }
    }

    public class OrderInfo
    {
        public string GoodsId { get; set; }
        public decimal Price { get; set; }
        public PayType PayType { get; set; }
    }

    public class PayArgs : EventArgs
    {
        public PayState PayState { get; set; }
        public GoodsInfo GoodsInfo { get; set; }
    }

    public class PayTypeInfo
    {
        public PayType PayType { get; set; }
    }

    public class QrcodeOrderResult
    {
        public bool IsOk { get; set; }
        public string Message { get; set; }
        /// <summary>The code to scan; null when no order was created.</summary>
        public ImageSource QrcodeImage { get; set; }
    }

    public class GoodsWindowLoadEventArgs : EventArgs
    {
        public Window Window { get; set; }
    }

    public class GoodsWindowClosedEventArgs : EventArgs
    {
        public Window Window { get; set; }
    }

    /// <summary>A product in a purchase list, with its list flags.</summary>
    public class PurchaseItem : GoodsInfo, IComparable<PurchaseItem>
    {
        public PurchaseItem(GoodsInfo goods, bool recommended = false, bool isShowTag = false)
        {
            Id = goods.Id;
            Name = goods.Name;
            Price = goods.Price;
            OrgPrice = goods.OrgPrice;
            VipType = goods.VipType;
            Recommended = recommended;
            IsShowTag = isShowTag;
        }

        public bool Recommended { get; set; }
        public bool IsShowTag { get; set; }

        /// <summary>Items order by price.</summary>
        public int CompareTo(PurchaseItem other) => other == null ? 1 : Price.CompareTo(other.Price);
    }

    /// <summary>
    /// Base of the goods (VIP purchase) windows' view models. The payment service sets Window and
    /// calls LoadedAsync/Unloaded as the window loads and unloads.
    /// </summary>
    public abstract class GoodsObservableObjects : ObservableObject
    {
        public Window Window { get; set; }

        public virtual string WindowName => GetType().Name;

        public virtual string Version => AppManager.Current.AppInfo?.Version;

        public virtual bool CanOpen => true;

        public virtual Task LoadedAsync() => OnLoadedAsync();

        public virtual void Unloaded() => OnUnloaded();

        protected virtual Task OnLoadedAsync() => Task.CompletedTask;

        protected virtual void OnUnloaded()
        {
        }
    }

    public class PaymentManager
    {
        readonly List<PayTypeInfo> _payTypes = new List<PayTypeInfo>();
        GoodsConfigItem[] _goodsConfig = new GoodsConfigItem[0];
        // object, not Window: a field of a WPF type would keep AppManager from loading where WPF is missing (Mono).
        Func<object> _createGoodsWindow;
        Func<GoodsObservableObjects> _createGoodsViewModel;

        internal PaymentManager()
        {
        }

        // No payment and no pending order ever report back here.
#pragma warning disable CS0067
        public event EventHandler<PayArgs> PayEvent;

        public event EventHandler<PayArgs> AutoQueryQrcodePayStateExpired;
#pragma warning restore CS0067

        public event EventHandler<GoodsWindowLoadEventArgs> GoodsWindowLoaded;

        public event EventHandler<GoodsWindowClosedEventArgs> GoodsWindowClosed;

        internal void AddPayType(PayType payType)
        {
            if (!_payTypes.Any(p => p.PayType == payType))
            {
                _payTypes.Add(new PayTypeInfo { PayType = payType });
            }
        }

        public PayTypeInfo[] GetAllPayTypes() => _payTypes.ToArray();

        public void SetGoodsConfig(GoodsConfigItem[] items)
        {
            _goodsConfig = items ?? new GoodsConfigItem[0];
        }

        public Task<GoodsInfo[]> GetGoodsAsync() => Task.FromResult(_goodsConfig.Select(ToGoods).ToArray());

        public Task<GoodsInfo[]> GetGoodsByIdsAsync(IEnumerable<string> ids)
        {
            var wanted = new HashSet<string>(ids ?? new string[0]);
            return Task.FromResult(_goodsConfig.Where(g => wanted.Contains(g.Id)).Select(ToGoods).ToArray());
        }

        static GoodsInfo ToGoods(GoodsConfigItem item) => new GoodsInfo
        {
            Id = item.Id, Name = item.Name, Price = item.Price, OrgPrice = item.OrgPrice, VipType = item.VipType,
        };

        /// <summary>No billing server: no order is created and no QR code comes back.</summary>
        public Task<QrcodeOrderResult> CreateQrcodeOrderAsync(OrderInfo order, Window owner) =>
            Task.FromResult(new QrcodeOrderResult { IsOk = false, Message = "The payment service is not available." });

        /// <summary>No billing server: nothing is paid.</summary>
        public Task<bool> OpenPayWindowAsync(OrderInfo order, Window owner = null) => Task.FromResult(false);

        /// <summary>There is no pending order to poll.</summary>
        public void AutoQueryQrcodePayState()
        {
        }

        public void RegisterGoodsWindow<TWindow, TViewModel>()
            where TWindow : Window, new()
            where TViewModel : GoodsObservableObjects, new()
        {
            _createGoodsWindow = () => new TWindow();
            _createGoodsViewModel = () => new TViewModel();
        }

        /// <summary>Shows the registered goods window as a dialog, its view model as DataContext.</summary>
        public void OpenGoodsWindow(Window owner = null, GoodsWindowSettings settings = null)
        {
            if (_createGoodsWindow == null)
            {
                return;
            }
            var vm = _createGoodsViewModel();
            if (!vm.CanOpen)
            {
                return;
            }
            var window = (Window)_createGoodsWindow();
            vm.Window = window;
            window.DataContext = vm;
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            window.Loaded += async (s, e) =>
            {
                GoodsWindowLoaded?.Invoke(this, new GoodsWindowLoadEventArgs { Window = window });
                await vm.LoadedAsync();
            };
            window.Unloaded += (s, e) => vm.Unloaded();
            window.Closed += (s, e) => GoodsWindowClosed?.Invoke(this, new GoodsWindowClosedEventArgs { Window = window });
            window.ShowDialog();
        }
    }
}

namespace Torlavex.AppBase
{
    /// <summary>The framework's activity (promotion) views.</summary>
    public static class ActViewHelper
    {
        /// <summary>The stand-in shows no retention tip of its own, so there is none to close.</summary>
        public static void CloseVIPRetentionTip()
        {
        }
    }
}

namespace Torlavex.AppBase.Common
{
    public class GoodsWindowSettings
    {
    }
}

namespace Torlavex.AppBase.Pay
{
    /// <summary>A goods window view model that loads its goods when the window loads.</summary>
    public abstract class GoodsWindowVm : GoodsObservableObjects
    {
        GoodsInfo _selectedGoods;
        bool _isGoodsLoading;

        public ObservableCollection<GoodsInfo> GoodsCollection { get; } = new ObservableCollection<GoodsInfo>();

        public GoodsInfo SelectedGoods
        {
            get => _selectedGoods;
            set => SetProperty(ref _selectedGoods, value);
        }

        public bool IsGoodsLoading
        {
            get => _isGoodsLoading;
            set => SetProperty(ref _isGoodsLoading, value);
        }

        protected bool IsInDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <summary>Fills the list with the app's locally configured goods while the real list loads.</summary>
        protected void ShowDemoGoods()
        {
            GoodsCollection.Clear();
            foreach (var goods in AppManager.Current.Payment.GetGoodsAsync().Result)
            {
                GoodsCollection.Add(goods);
            }
        }

        protected override Task OnLoadedAsync() => LoadGoodsAsync();

        protected virtual Task LoadGoodsAsync() => Task.CompletedTask;
    }

    public class EvritraPayConfig
    {
        public long AppId { get; set; }
        public long MchId { get; set; }
        public string Key { get; set; }
    }

    public static class EvritraPayEx
    {
        public static void RegisterEvritraPay(PaymentManager payment, EvritraPayConfig config) => payment.AddPayType(PayType.Evritra);
    }

    public static class EvritraQrcodePayV1Ex
    {
        public static void RegisterEvritraQrcodePayV1(PaymentManager payment, EvritraPayConfig config) => payment.AddPayType(PayType.Native);
    }
}
