// Stands in for the maker's framework (Torlavex): the account (sign-in) service. The maker's
// sign-in servers can't be had, so no sign-in ever succeeds and the user stays signed out.
using System;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.Models.App;

namespace Torlavex.AppBase
{
    public class UserInfo
    {
        public string Token { get; set; }
        public AccountType AccountType { get; set; }
    }

    public class AccountManager
    {
        /// <summary>Null while signed out, which is always here.</summary>
        public UserInfo User => null;

        public bool IsLogin => User != null;

        // Raised when the sign-in state or the user changes; neither ever changes here.
#pragma warning disable CS0067
        public event EventHandler LoginStateChanged;

        public event EventHandler UserChanged;
#pragma warning restore CS0067

        /// <summary>No sign-in service answers: returns false and stays signed out.</summary>
        public Task<bool> LoginAsync(Window owner = null) => Task.FromResult(false);

        /// <summary>Nobody is signed in, so there is nothing to sign out.</summary>
        public Task LogoutAsync() => Task.CompletedTask;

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
        // The sign-in provider's servers can't be reached, so registering and choosing it changes nothing.
        public static void RegisterEvritraAccount(AccountManager account, Action<EvritraAccountOptions> configure)
        {
        }

        public static void UseEvritraAccount(AccountManager account)
        {
        }
    }

    public static class EvritraDeviceEx
    {
        // The device sign-in's servers can't be reached either: registering it changes nothing.
        public static void RegisterEvritraDeviceAccount(AccountManager account, Action<EvritraAccountOptions> configure)
        {
        }

        public static void EnableUsingEvritraDeviceVipInfo(AccountManager account, bool enable)
        {
        }

        /// <summary>Neither a cached account nor the device account can be confirmed: false.</summary>
        public static Task<bool> TryAutoLoginWithCacheOrEvritraDeviceAsync(AccountManager account) =>
            AccountManagerEx.TryAutoLoginAsync(account);
    }
}
