/*
 * Holds the static settings read elsewhere in the app: display name, icon, package ids, service
 * keys and ids, and product codes. Platform returns a constant, so every platform switch resolves
 * to its Evritra_MPH branch or to its default. GetAppNameByPlatform reads window-title strings
 * from application resources, so it needs Application.Current with those resources loaded. Some of
 * its branches also write to AppSettings. CompanyEntity is computed once from PackageName when the
 * type is first used.
 */
using Torlavex.AppBase;
using Torlavex.AppBase.Core.Credentials;
using Torlavex.Common.Communication;
using Torlavex.Models.App;
using System;
using System.Linq;
using System.Windows;
using System.Configuration;

namespace PDFConverter
{
    /// <summary>
    /// Static settings read by the rest of the app; most members switch on Platform, which is fixed
    /// to Evritra_MPH.
    /// </summary>
    internal class ApplicationInformation
    {
        private static string? _appName;

        public const string FileAssociateTest250207 = "FileAssociateTest250207";

        public static string AppName
        {
            // While _appName is null, each read repeats the resource lookup; with the fixed
            // platform it returns the WindowsTitle_Evritra resource as a string.
            get => _appName ?? GetAppNameByPlatform(Platform);
        }

        public static string AppIcon
        {
            // The pack URI points to an icon compiled into the PDFConverter assembly's resources.
            get => @"pack://application:,,,/PDFConverter;component/Images/pdf转换.ico";
        }

        public static PublishPlatform Platform
        {
            // Every platform-dependent result in this class and in GetAppNameByPlatform calls made
            // with this value is decided here.
            get => PublishPlatform.Evritra_MPH;
        }

        public static string AppVersion => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public static string PackageName => "windows.torlavex.pdfConvert";

        /// <summary>
        /// Differs from PackageName only in the last segment; CompanyEntity reads PackageName, not
        /// this one.
        /// </summary>
        public static string PackageName2 => "windows.torlavex.pdfconverter";

        public static string TorlavexApiKey => "YOUR_API_KEY";
        public static string WeChatPay_APPID => "YOUR_WECHATPAY_APPID"; /*微信 支付APPID */
        public static string WeChatPay_MchID => "YOUR_WECHATPAY_MCHID";/*微信 支付 商户号*/

        public static string AliPay_APPID => "YOUR_ALIPAY_APPID";

        public static string QH360_APPID => "YOUR_QH360_APPID";
        public static ulong QH360_Qid => 0;
        public static string QH360_APPSECRET => "YOUR_QH360_APPSECRET";
        public static string ABTestUrl => "http://feedback.example/PDFConvert-ABTest-EvritraIntermodal.json";

        public static long Evritra_MchId
        {
            get { return 0; }
        }

        public static long Evritra_AppId
        {
            get { return 0; }
        }

        public static string Evritra_Key
        {
            get
            {
                return "YOUR_EVRITRA_PRIVATE_KEY";
            }
        }

        /// <summary>
        /// The value is recomputed on each read, so for FENVITOR it follows the current A/B role.
        /// </summary>
        public static string RetentionGoodKey => GetVIPReturnProducts();

        public static string GetVIPReturnProducts()
        {
            // Default product code; platforms with no case below, Evritra_MPH included, return
            // 01202.
            var goodKey = "01202";
            // Each case only overwrites goodKey, so platforms without a case return the default
            // code.
            switch (Platform)
            {
                case PublishPlatform.Pdf:
                    goodKey = goodKey;
                    break;
                case PublishPlatform.Excel:
                    goodKey = "01206";
                    break;
                case PublishPlatform.Torlavex_JiaoFang_Lite:
                    goodKey = "01377";
                    break;
                // Torlavex_JiaoFang, its Lite variant and Torlavex_FENVITOR_Lite2 share 01377.
                case PublishPlatform.Torlavex_JiaoFang:
                    goodKey = "01377";
                    break;
                case PublishPlatform.Torlavex_FENVITOR_Lite2:
                    goodKey = "01377";
                    break;
                case PublishPlatform.FENVITOR:
                    // FENVITOR uses 01560 only when the PriceTest_1023 role is "b"; any other role
                    // keeps 01202.
                    if (AppManager.Current.ABTest.GetRole("PriceTest_1023").Equals("b")) goodKey = "01560";
                    break;
                case PublishPlatform.FENVITOR_IAS:
                    goodKey = "01568";
                    break;
                case PublishPlatform.Torlavex_C: 
                    goodKey = "01702";
                    break;
                case PublishPlatform.Torlavex_Shadowbear: 
                    goodKey = "02657";
                    break;
                case PublishPlatform.NotNet: 
                    goodKey = "02818";
                    break;
                case PublishPlatform.NotNetWPS: 
                    goodKey = "04352";
                    break;
                case PublishPlatform.Easy: 
                    goodKey = "04463";
                    break;
            }
            return goodKey;
        }

        /// <summary>
        /// Unlisted platforms share the FENVITOR id 01749.
        /// </summary>
        public static string GetMediaVIPId()
        {
            string? retString = string.Empty;
            // With the fixed platform, this returns 01750; FENVITOR returns 01749 and Torlavex_C
            // returns 01748.
            switch (Platform)
            {
                case PublishPlatform.Evritra_MPH:
                    {
                        retString = "01750";
                    }
                    break;
                case PublishPlatform.FENVITOR:
                    {
                        retString = "01749";
                    }

                    break;
                case PublishPlatform.Torlavex_C:
                    {
                        retString = "01748";
                    }
                    break;
                default:
                    {
                        retString = "01749";
                    }
                    break;
            }
            return retString;
        }

        /// <summary>
        /// FindResource throws when a key is missing, so each resource branch depends on its title
        /// key being defined. The resource value is converted with ToString.
        /// </summary>
        public static string GetAppNameByPlatform(PublishPlatform platform)
        {
            string? appName = string.Empty;
            
            switch (platform)
            {
                case PublishPlatform.Evritra_Pad:
                case PublishPlatform.Evritra_MPH:
                    appName = Application.Current.FindResource("WindowsTitle_Evritra").ToString();
                    break;
                case PublishPlatform.GalvoRio_Tablet:
                case PublishPlatform.GalvoRio_Pad:
                    appName = Application.Current.FindResource("WindowsTitle_Galvorio").ToString();
                    break;
                case PublishPlatform.Evritra_Put:
                    
                    appName = Application.Current.FindResource("WindowsTitle_Put").ToString();
                    break;
                case PublishPlatform.Tencent_QQ:
                    appName = Application.Current.FindResource("WindowsTitle_Tencent").ToString();
                    break;
                case PublishPlatform.NotNetWPS:
                    // NotNetWPS, Torlavex_C, the JiaoFang pair and Mec use literal names rather
                    // than resources, so the UI language does not affect them.
                    appName = "PDF阅读编辑器";
                    break;
                case PublishPlatform.Microsoft_PDF:
                    appName = Application.Current.FindResource("WindowsTitle_Microsoft").ToString();
                    break;
                case PublishPlatform.FENVITOR:
                case PublishPlatform.Torlavex_FENVITOR:
                    appName = Application.Current.FindResource("WindowsTitle_FENVITOR").ToString();
                    // Both FENVITOR branches also assign the AppSettings AppName entry, so a call
                    // for these platforms does more than return a value.
                    ConfigurationManager.AppSettings["AppName"] = "幂果PDF阅读转换器（360专版）"; 
                    break;
                case PublishPlatform.FENVITOR_IAS:
                    appName = Application.Current.FindResource("WindowsTitle_FENVITOR_IAS").ToString();
                    ConfigurationManager.AppSettings["AppName"] = "幂果PDF阅读转换器（360专版）"; 
                    
                    break;
                case PublishPlatform.Torlavex_C:
                    appName = "幂果PDF转换编辑器";
                    // For Torlavex_C, the AppSettings entry gets the same name that is returned.
                    ConfigurationManager.AppSettings["AppName"] = appName;
                    break;
                case PublishPlatform.Torlavex_JiaoFang:
                case PublishPlatform.Torlavex_JiaoFang_Lite:
                    appName = "PDF编辑转换大师";
                    break;
                case PublishPlatform.Mec:
                    appName = "PDF转换编辑器-belmeria";
                    break;
                case PublishPlatform.TorlavexFenvitorGJO:
                    appName =  Application.Current.FindResource("WindowsTitle_FenvitorGJO").ToString();
                    break;
                default:
                    appName = Application.Current.FindResource("WindowsTitle").ToString();
                    break;
            }
            return appName;
        }
        /// <summary>
        /// This is true only for the two JiaoFang platforms, not for Evritra_Put; with the fixed
        /// platform it is false.
        /// </summary>
        public static bool IsPutPlatform =>
            Platform == PublishPlatform.Torlavex_JiaoFang
            || Platform == PublishPlatform.Torlavex_JiaoFang_Lite;

        public static string[] GetTransaltionGoodsId()
        {
            // Each call builds a new array, so a caller that changes it does not affect other
            // callers.
            return new string[] { "01383", "01382", "01381" };
        }

        /// <summary>
        /// Initialized once, when the type is first used. Contains is case-sensitive;
        /// "windows.torlavex.pdfConvert" contains "torlavex", so the result is Evritra.
        /// </summary>
        public static CompanyEntityType CompanyEntity = PackageName.Contains("torlavex") ? CompanyEntityType.Evritra : CompanyEntityType.Torlavex;
    }
}
