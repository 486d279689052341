// Stands in for the maker's framework (Torlavex, formerly Netpower), which no registry serves: the app
// and payment models its callers name, written from those callers.

namespace Torlavex.Models.App
{
    /// <summary>The channel the app is published on; ApplicationInformation fixes one.</summary>
    public enum PublishPlatform
    {
        Default, Windows, Android, IOS, Amazon, Pdf, Excel, Easy, Mec, HongBao, Intermodal, Evritra, EvritraPdf, EvritraPdf2,
        Evritra_ECP, Evritra_ECP_MAX, Evritra_MPH, Evritra_Pad, Evritra_Put, FENVITOR, FENVITOR_IAS, GalvoRio_Pad,
        GalvoRio_Tablet, Microsoft_PDF, NetpowerPDFAndroid, NetpowerPDFH5, NotNet, NotNetWPS, PDFConverterEvritra,
        StaticPdf, Tencent_QQ, TorlavexFenvitorGJO, Torlavex_C, Torlavex_FENVITOR, Torlavex_FENVITOR_Lite2,
        Torlavex_JiaoFang, Torlavex_JiaoFang_Lite, Torlavex_Shadowbear, ValsaLin, Wo_Office,
        compla, evritra, iWPS,
        华为应用市场HA, 腾讯软件开放平台OPEN, 英伟达应用商场封装Win, 麒麟ARM市场,
    }

    public enum PayType
    {
        Wx, WxPay, AliPay, Alipay, Aggregation, CloudSubscription, ComPosite, Evritra, MicrosoftStore, Native, PayPal, ValsaLin,
        aliPay, weiXinPay, weiMengPay,
    }

    public enum VipType
    {
        None, Month2, DaySubscription, Year, Year2, Year3, Permanent, RedEnvelope, Vip6, GeneralSVIP, enterprise,
    }

    public enum AccountType
    {
        Device, AlicloudSubscription, CaptainLock, DMUser, Oem, ValsaLin,
    }

    public enum CompanyEntityType
    {
        Evritra, Torlavex,
    }

    public enum PayState
    {
        Waiting, Completed, Failed, Expired,
    }

    /// <summary>What the app tells the framework about itself at start-up.</summary>
    public class AppInfo
    {
        public string AppIcon { get; set; }
        public string AppName { get; set; }
        public string Version { get; set; }
        public string Package { get; set; }
        public string AnalysisPackage { get; set; }
        public PublishPlatform Platform { get; set; }
        public string TorlavexApiKey { get; set; }
    }

    public class CompanyInfo
    {
        public CompanyEntityType CompanyEntity { get; set; }
    }
}
