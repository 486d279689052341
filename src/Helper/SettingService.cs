using CommunityToolkit.Mvvm.ComponentModel;
using PDFConverter.Localization;
using PDFConverter.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Torlavex.AppBase;
using Torlavex.Models.App;

namespace PDFConverter.Helper
{
    /// <summary>
    /// The user's standing and choices that the whole program reads: whether the account is VIP
    /// and the interface language.
    /// </summary>
    public class SettingService : ObservableObject
    {
        private static readonly Lazy<SettingService> s_instance = new Lazy<SettingService>(() => new SettingService());

        public static SettingService Instance => s_instance.Value;

        private bool _isVip;
        private string _language = DefaultLanguage;

        private const string DefaultLanguage = "zh-CN";

        /// <summary>The languages the program's strings (Localization/Strings.resx) come in.</summary>
        public IReadOnlyList<LanguageModel> LanguageList { get; } = new[]
        {
            new LanguageModel("zh-CN", "简体中文"),
        };

        /// <summary>Raised with the new culture name after Language changed.</summary>
        public event Action<string> LanguageChangedHandler;

        public SettingService()
        {
            try
            {
                WatchAccount();
            }
            catch (Exception)
            {
                // Without the framework (e.g. no WPF) nothing can make the user VIP: IsVip stays false.
            }
        }

        /// <summary>
        /// A completed purchase makes the user VIP; signing out ends it. Until then the user is not VIP.
        /// </summary>
        private void WatchAccount()
        {
            AppManager.Current.Payment.PayEvent += (sender, e) =>
            {
                if (e.PayState == PayState.Completed)
                {
                    IsVip = true;
                }
            };
            AppManager.Current.Account.LoginStateChanged += (sender, e) =>
            {
                if (!AppManager.Current.Account.IsLogin)
                {
                    IsVip = false;
                }
            };
        }

        public bool IsVip
        {
            get => _isVip;
            set => SetProperty(ref _isVip, value);
        }

        /// <summary>
        /// The interface culture name. Setting it switches the application's strings and the UI
        /// culture, then raises LanguageChangedHandler; blank means zh-CN.
        /// </summary>
        public string Language
        {
            get => _language;
            set
            {
                var language = string.IsNullOrWhiteSpace(value) ? DefaultLanguage : value;
                if (SetProperty(ref _language, language))
                {
                    OnPropertyChanged(nameof(CurrentItem));
                }
                ApplyLanguage(language);
                LanguageChangedHandler?.Invoke(language);
            }
        }

        /// <summary>The LanguageModel of Language; the first listed when Language has none.</summary>
        public object CurrentItem =>
            LanguageList.FirstOrDefault(l => string.Equals(l.RegionCode, _language, StringComparison.OrdinalIgnoreCase))
            ?? LanguageList.FirstOrDefault(l => l.RegionCode.Split('-')[0].Equals(_language.Split('-')[0], StringComparison.OrdinalIgnoreCase))
            ?? LanguageList[0];

        private static void ApplyLanguage(string language)
        {
            try
            {
                var culture = CultureInfo.GetCultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
            catch (CultureNotFoundException)
            {
            }
            ApplyToResources(language);
        }

        /// <summary>Points the application's string dictionaries (App.xaml) at the culture.</summary>
        private static void ApplyToResources(string language)
        {
            var resources = Application.Current?.Resources;
            if (resources == null)
            {
                return;
            }
            foreach (var dictionary in new[] { resources }.Concat(resources.MergedDictionaries).OfType<ResxResourceDictionary>())
            {
                dictionary.CultureName = language;
            }
        }
    }
}
