// Stands in for the maker's framework (Torlavex, formerly Netpower): AppManager, the app-wide entry
// to the framework's services. Sign-in, payment, analytics, the A/B test and remote config belong
// to the maker's servers, which can't be had: here nobody is ever signed in, nothing is ever paid,
// and analytics and A/B calls go nowhere.
using System;
using System.Windows;
using Torlavex.Models.App;
using Torlavex.Server.Models;

namespace Torlavex.AppBase
{
    public enum ServiceQrcodeType
    {
        None, Lantanex, Brivaria,
    }

    public class ABTestConfig
    {
        public string DownloadUrl { get; set; }
    }

    /// <summary>One test of the A/B configuration and the role this device drew.</summary>
    public class ABTestItem
    {
        public string Name { get; set; }
        public string Role { get; set; }
    }

    public class AppConfig
    {
        public AppInfo AppInfo { get; set; }
        public ABTestConfig ABTestConfig { get; set; }
        public string SemInstallerNameFile { get; set; }
        public string SemApiConfigUrl { get; set; }
        public CompanyInfo CompanyInfo { get; set; }
    }

    public class LegalInfo
    {
        public string UserAgreementUrl { get; set; }
        public string PrivacyPolicyUrl { get; set; }
        public string VipAgreementUrl { get; set; }
        public string PromotionAgreementUrl { get; set; }
    }

    /// <summary>The A/B test: no configuration is downloaded, so every test answers the empty role.</summary>
    public class ABTestManager
    {
        public string GetRole(string testName) => string.Empty;

        public bool IsRole(string testName, string role) =>
            string.Equals(GetRole(testName), role, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Analytics: no analytics server, so events only go to the trace listeners.</summary>
    public class AnalysisManager
    {
        public void SendExceptionEvent(Exception exception)
        {
            System.Diagnostics.Trace.WriteLine(exception, "Analysis");
        }

        public void TrackCustomEvent(string name, params string[] values)
        {
            System.Diagnostics.Trace.WriteLine(name + ": " + string.Join(" | ", values), "Analysis");
        }
    }

    public class AppManager
    {
        public static AppManager Current { get; } = new AppManager();

        AppManager()
        {
        }

        public AppConfig AppConfig { get; private set; }

        /// <summary>Null until SetAppConfig has run.</summary>
        public AppInfo AppInfo => AppConfig?.AppInfo;

        public AccountManager Account { get; } = new AccountManager();

        public PaymentManager Payment { get; } = new PaymentManager();

        public AnalysisManager Analysis { get; } = new AnalysisManager();

        public ABTestManager ABTest { get; } = new ABTestManager();

        public LegalInfo LegalInfo { get; } = new LegalInfo();

        public ServerAppConfig ServerAppConfig { get; } = new ServerAppConfig();

        public AppIoc Ioc { get; } = new AppIoc();

        public ServiceQrcodeType ServiceQrcodeType { get; set; } = ServiceQrcodeType.None;

        public void SetAppConfig(AppConfig config)
        {
            AppConfig = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>The maker's developer window is not part of this stand-in: nothing opens.</summary>
        public void OpenDevWindow()
        {
        }

        /// <summary>The maker's AI customer service is a remote service: nothing opens.</summary>
        public void OpenAiCustomerServiceWindow(Window owner)
        {
        }
    }
}
