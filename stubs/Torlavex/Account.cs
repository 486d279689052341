// Stands in for the maker's framework (Torlavex): the account (sign-in) service. The maker's
// sign-in servers can't be had, so no sign-in ever succeeds and the user stays signed out.
using System;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.AppBase.Account;
using Torlavex.Models.App;

namespace Torlavex.AppBase
{
    public class UserInfo
    {
        public string Token { get; set; }
        public AccountType AccountType { get; set; }
        public bool IsVip { get; set; }
    }

    public class AccountManager
    {
        /// <summary>Null while signed out.</summary>
        public UserInfo User { get; private set; }

        public bool IsLogin => User != null;

        public event EventHandler LoginStateChanged;

        public event EventHandler UserChanged;

        internal Action<EvritraAccountOptions> AccountOptions { get; set; }

        internal Action<EvritraAccountOptions> DeviceAccountOptions { get; set; }

        internal bool UseDeviceVipInfo { get; set; }

        /// <summary>No sign-in service answers: returns false and stays signed out.</summary>
        public Task<bool> LoginAsync(Window owner = null) => Task.FromResult(false);

        public Task LogoutAsync()
        {
            if (User != null)
            {
                User = null;
                LoginStateChanged?.Invoke(this, EventArgs.Empty);
                UserChanged?.Invoke(this, EventArgs.Empty);
            }
            return Task.CompletedTask;
        }

        /// <summary>Nothing to refresh from: the user stays as is.</summary>
        public Task UpdateUserAsync() => Task.CompletedTask;
    }

    public static class AccountManagerEx
    {
        /// <summary>No cached sign-in can be confirmed: returns false.</summary>
        public static Task<bool> TryAutoLoginAsync(AccountManager account) => Task.FromResult(false);
    }
}

namespace Torlavex.AppBase.Account
{
    public class EvritraConfig
    {
        public long AppId { get; set; }
        public long MchId { get; set; }
        public string PrivateKey { get; set; }
    }

    public class EvritraAccountOptions
    {
        public EvritraConfig ApiConfig { get; set; }
    }

    public static class EvritraEx
    {
        public static void RegisterEvritraAccount(AccountManager account, Action<EvritraAccountOptions> configure)
        {
            account.AccountOptions = configure;
        }

        public static void UseEvritraAccount(AccountManager account)
        {
        }
    }

    public static class EvritraDeviceEx
    {
        public static void RegisterEvritraDeviceAccount(AccountManager account, Action<EvritraAccountOptions> configure)
        {
            account.DeviceAccountOptions = configure;
        }

        public static void EnableUsingEvritraDeviceVipInfo(AccountManager account, bool enable)
        {
            account.UseDeviceVipInfo = enable;
        }

        /// <summary>Neither a cached account nor the device account can be confirmed: false.</summary>
        public static Task<bool> TryAutoLoginWithCacheOrEvritraDeviceAsync(AccountManager account) =>
            AccountManagerEx.TryAutoLoginAsync(account);
    }
}
