/*
 * Configures and runs the PDF converter desktop app through overrides of the TorlavexAppCore base.
 * OnStartupConfiguration sets app info, theme, legal links and the payment-completed handler.
 * StartupWindowLoadingHandler prepares the AI key, the PDF library and the OFD fonts while the
 * splash window is shown. TryAutoLoginAsync registers account and payment methods before trying a
 * login. Once the main window loads and first renders, it reads a remote domain setting, starts
 * helper processes and passes the launch arguments through App.ExeAction and App.AssociateFiles to
 * the main view model; a second launch forwards its arguments the same way.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using GlobalConfig;
using Microsoft.Win32;
using Torlavex.App;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.AppBase.Pay;
using Torlavex.Common;
using Torlavex.Models;
using Torlavex.Models.App;
using Torlavex.Server;
using Torlavex.Server.Models;
using Torlavex.UI;
using Torlavex.UI.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using PDFConverter.AI;
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.Pdf.Net;
using PDFConverter.Utils;
using PDFConverter.ViewModels;
using PDFConverter.Views;
using SharpVectors.Renderers.Utils;
using org.ofdrw.converter;

namespace PDFConverter
{
    class TorlavexApp : TorlavexAppCore<App>
    {
        /// <summary>
        /// Lazy creates the single instance on first access, so every caller of Instance shares one
        /// TorlavexApp and construction happens only once.
        /// </summary>
        static Lazy<TorlavexApp> s_r_instance = new Lazy<TorlavexApp>(() => new TorlavexApp());

        /// <summary>
        /// Instance is the only access point to the lazily built singleton.
        /// </summary>
        public static TorlavexApp Instance {
            get { return s_r_instance.Value; }
        }

        /// <summary>
        /// Registry path under HKEY_CURRENT_USER whose "DeviceId" value HandleDeviceId reads and
        /// writes.
        /// </summary>
        const string SubjectKeyIdentifier = @"Software\SampleVendor\PDFConverter";

        /// <summary>
        /// 设备强绑定
        /// </summary>
        /// <returns></returns>
        private string HandleDeviceId()
        {
            // Order of checks: a non-empty stored id is returned unchanged. Otherwise a candidate
            // id is made and sent to the login-by-id call, which blocks. A VIP candidate is stored
            // and kept. A non-VIP result is replaced by an id from the other helper, which is
            // stored instead.
            try
            {
                var subKey = SubjectKeyIdentifier;
                string deviceId = string.Empty;

                var regDeviceId = ReadRegister(subKey);
                // A value that exists but converts to an empty string counts as absent, so a new
                // id is generated.
                var isExistsDeviceIdKey = regDeviceId != null && !string.IsNullOrEmpty(regDeviceId.ToString());
                if (isExistsDeviceIdKey)
                {
                    deviceId = regDeviceId.ToString();
                    return deviceId;
                }
                //没有DeviceId
                deviceId = DeviceIdHelper.GenerateIdentifier();

                // GetAwaiter().GetResult() blocks the calling thread until the server answers, so
                // the rest of this method runs synchronously.
                var shortOpenidResult = ServerApiHelper.LoginByIdAsync(new LoginByIdParams() { OpenId = deviceId }, AppManager.Current.ServerAppConfig).GetAwaiter().GetResult();
                var isVip = false;
                // A failed call (IsOk false) is handled the same way as a non-VIP answer.
                if (shortOpenidResult.IsOk && shortOpenidResult.Data.IsVip)
                {
                    isVip = true;
                }

                if (isVip)
                {
                    if (!isExistsDeviceIdKey)
                    {
                        WriteRegistry(subKey, deviceId);
                    }
                    return deviceId;
                }
                else
                {
                    // This id comes from DeviceIdentifierHelper, not the DeviceIdHelper used for
                    // the server check. It is written to the registry, so later calls return it
                    // from the read path.
                    var haveVipDeviceId = DeviceIdentifierHelper.GenerateIdentifier();

                    WriteRegistry(subKey, haveVipDeviceId);

                    return haveVipDeviceId;
                }
            }
            catch (Exception ex)
            {
                TorlavexDev.Logger.Error(ex, nameof(HandleDeviceId));
            }
            // Reached only after an exception has been logged; this id is returned without being
            // stored, so the next call starts over.
            return DeviceIdentifierHelper.GenerateIdentifier();


            // Opens the subkey for writing, or creates it if missing, then sets "DeviceId". The
            // finally closes the subkey even when SetValue throws.
            void WriteRegistry(string subKey, object data)
            {
                using (RegistryKey reg = Registry.CurrentUser)
                {
                    RegistryKey regKey = null;
                    try
                    {
                        regKey = reg.OpenSubKey(subKey, true);

                        if (regKey == null)
                        {
                            // 如果不存在则创建
                            regKey = reg.CreateSubKey(subKey, true);
                        }

                        regKey.SetValue("DeviceId", data);
                    }
                    finally
                    {
                        regKey?.Close();
                    }
                }
            }

            // Returns null when the subkey is missing, and also when the subkey exists but has no
            // "DeviceId" value.
            object ReadRegister(string subKey)
            {
                using (RegistryKey reg = Registry.CurrentUser)
                {
                    var regKey = reg.OpenSubKey(subKey);
                    if (regKey == null)
                    {
                        return null;
                    }
                    return regKey.GetValue("DeviceId");
                }
            }
        }

        /// <summary>
        /// Stays false until the main window's Loaded handler sets it from the
        /// "PageCountConversion_260908" A/B role "b".
        /// </summary>
        public bool UseCustomTrialLimits { get; set; }

        protected override bool IsSyncInit => false;

        protected override Window CreateMainWindow()
        {
            // The main window and its pages bind to ViewModelLocator.Instance, which the locator's
            // constructor sets while it registers the view models.
            if (ViewModelLocator.Instance == null)
            {
                new ViewModelLocator();
            }
            var mainWindow = new MainWindow();

            // The Loaded handler removes itself on first run, so its setup work happens once per
            // main window.
            mainWindow.Loaded += MainWindow_Loaded1;

            return mainWindow;
        }

        private void MainWindow_Loaded1(object sender, RoutedEventArgs e)
        {
            // 取消事件，避免影响asbase回调窗口事件
            if (sender is MainWindow mainWin)
            {
                // Unsubscribing before the rest of the work means a later Loaded event on this
                // window does not repeat the setup below.
                mainWin.Loaded -= MainWindow_Loaded1;

                UseCustomTrialLimits =
                    AppManager.Current.ABTest.IsRole("PageCountConversion_260908", "b");
            }

            #region CAJ域名加载
            try
            {
                // Any exception, whether from the request, the JSON parse or the timeout passed as
                // 5000, falls to the catch and its fixed domain. Valid JSON without a "DomainName"
                // key gives null through the ?. instead, because no exception is thrown.
                CAJConvertMacros.CAJ2PDF_DomainName = (JObject.Parse(APIHelp.GetHttpResponse("https://config.vendor-site.example/pc-config/CAJReader/CAJ2PDF_DomainName.json", new System.Collections.Specialized.NameValueCollection(), 5000, null, null))
    ["DomainName"])?.ToString();
            }
            catch
            {
                CAJConvertMacros.CAJ2PDF_DomainName = "https://api.caj2pdf.cn";
            }
            #endregion

            //注册mainwindow的事件
            var mainWindow = sender as MainWindow;
            if (mainWindow != null)
            {
                // Launch arguments are handled only after the first ContentRendered, so the window
                // is visible and ViewModelLocator.Instance.Main exists when HandleArgs posts to
                // it.
                mainWindow.ContentRendered += MainWindow_FirstContentRendered;
            }

            // File association setup runs for every user except those in role "b" of this test.
            if (!AppManager.Current.ABTest.IsRole("FileAssociateTest250207", "b"))
            {
                FileAssociationHelper.Start();
            }

            // Only the presence of the "Test" environment variable matters; any value, even an
            // empty one, skips starting the helper processes.
            if (Environment.GetEnvironmentVariable("Test") == null)
            {
                WindowsEventLogMonitorStartEx();
                FileWatcherStart();
            }
        }

        private void MainWindow_FirstContentRendered(object sender, EventArgs e)
        {
            var mainWindow = sender as MainWindow;
            if (mainWindow != null)
            {
                // Detaching makes HandleArgs run for the first render only, not for every later
                // render of the window.
                mainWindow.ContentRendered -= MainWindow_FirstContentRendered;
            }

            // Args holds the arguments this process started with. Arguments from later launches
            // arrive through OnStartupNextApp instead.
            HandleArgs(Args);
        }

        protected override Window CreateStartupWindow()
        {
            return new Views.SplashWindow();

        }

        void RegisterPaymentMethod()
        {
            // The two payment registrations use identical app, merchant and key settings; only the
            // registered method differs.
            EvritraPayEx.RegisterEvritraPay(
                AppManager.Current.Payment,
                new EvritraPayConfig()
                {
                    AppId = ApplicationInformation.Evritra_AppId,
                    MchId = ApplicationInformation.Evritra_MchId,
                    Key = ApplicationInformation.Evritra_Key
                });

            EvritraQrcodePayV1Ex.RegisterEvritraQrcodePayV1(
                AppManager.Current.Payment,
                new EvritraPayConfig()
                {
                    AppId = ApplicationInformation.Evritra_AppId,
                    MchId = ApplicationInformation.Evritra_MchId,
                    Key = ApplicationInformation.Evritra_Key
                });


            // Pairs the purchase window with its view model so the payment manager can open it
            // when goods are shown.
            AppManager.Current.Payment.RegisterGoodsWindow<Views.VipPurchaseWindow, VipPurchaseViewModel>();


        }

        void RegisterLoginMethod()
        {
            // The two account types are registered with the same configuration. The first is then
            // made the active account, and the device account's VIP info is switched off by
            // passing false.
            EvritraEx.RegisterEvritraAccount(AppManager.Current.Account, delegate (EvritraAccountOptions options)
            {
                options.ApiConfig = new EvritraConfig()
                {
                    AppId = ApplicationInformation.Evritra_AppId,
                    MchId = ApplicationInformation.Evritra_MchId,
                    PrivateKey = ApplicationInformation.Evritra_Key,
                };
            });

            EvritraDeviceEx.RegisterEvritraDeviceAccount(AppManager.Current.Account, delegate (EvritraAccountOptions options)
            {
                options.ApiConfig = new EvritraConfig()
                {
                    AppId = ApplicationInformation.Evritra_AppId,
                    MchId = ApplicationInformation.Evritra_MchId,
                    PrivateKey = ApplicationInformation.Evritra_Key,
                };
            });

            EvritraEx.UseEvritraAccount(AppManager.Current.Account);

            EvritraDeviceEx.EnableUsingEvritraDeviceVipInfo(AppManager.Current.Account, false);

        }

        protected override Task<bool> TryAutoLoginAsync()
        {
            // Login and payment methods must be registered before the auto-login call below,
            // because that call and the goods window depend on what they register.
            RegisterLoginMethod();

            RegisterPaymentMethod();

            AppManager.Current.Payment.GoodsWindowLoaded += Payment_GoodsWindowLoaded1;
            AppManager.Current.Payment.GoodsWindowClosed += Payment_GoodsWindowClosed1;
            AppManager.Current.Payment.SetGoodsConfig(GoodsResourceHelper.GetAllGoodsConfigItems());

            // Starts checking QR-code payment state before login completes; the returned task is
            // the login result the base class receives.
            AppManager.Current.Payment.AutoQueryQrcodePayState();

            // 优先使用缓存账号
            return EvritraDeviceEx.TryAutoLoginWithCacheOrEvritraDeviceAsync(AppManager.Current.Account);


        }

        /// <summary>
        /// Subscribed in OnStartupConfiguration. Only completed payments add points. Month2 and
        /// DaySubscription give 10, Year, Year2 and Year3 give 30, and any other type gives none.
        /// Example: a Year purchase with a current score of 25 saves 55. As an async void handler,
        /// its exceptions are not returned to the event's raiser.
        /// </summary>
        private async void Payment_PayEvent(object sender, PayArgs e)
        {
            if (e.PayState == PayState.Completed)
            {
                int giftQuantity = 0;
                switch (e.GoodsInfo.VipType)
                {
                    case VipType.Month2:
                    case VipType.DaySubscription:
                        giftQuantity = 10;
                        break;
                    case VipType.Year2:
                    case VipType.Year:
                    case VipType.Year3:
                        giftQuantity = 30;
                        break;
                    default:
                        giftQuantity = 0;
                        break;
                }

                if (giftQuantity > 0)
                {
                    // The current score is read and then overwritten with the sum, so the gift is
                    // added to the server value rather than replacing it.
                    int integral = await UserPointsHelper.QueryUserScore();
                    await UserPointsHelper.SaveUserScore(giftQuantity + integral);
                }
            }
        }

        private void Payment_GoodsWindowLoaded1(object sender, GoodsWindowLoadEventArgs e)
        {
        }

        protected override void OnStartupNextApp(StartupNextAppInstanceEventArgs e)
        {
            // Turns off the base class's own activation, because the window is shown and activated
            // explicitly below on the UI thread.
            e.ActiveMainWindow = false;

            // 激活主窗体
            UIEx.RunOnUI(() =>
            {
                App.MainWindow.Show();
                App.MainWindow.Activate();
                // Activate alone may not bring the window to the foreground, so the native handle
                // is also passed to WindowHelper.ActiveWindow after Show.
                var windowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                WindowHelper.ActiveWindow(windowHandle);
            });
            // 处理启动参数
            TorlavexApp.HandleArgs(e.Args);
        }

        /// <summary>
        /// Sets App.ExeAction and App.AssociateFiles, then asks the main view model to act on them.
        /// All exceptions are logged and swallowed, including the ArgumentNullException that a null
        /// args raises at Any.
        /// </summary>
        static void HandleArgs(string[] args)
        {
            try
            {
                if (!args.Any())
                {
                    return;
                }

                // Exactly two arguments mean an action plus a '|'-separated file list with blank
                // entries dropped. Example: ["Merge", "a.pdf||b.pdf"] gives action "Merge" and
                // files ["a.pdf", "b.pdf"].
                if (args.Length == 2)
                {
                    App.ExeAction = args.First();
                    App.AssociateFiles = args[1].Split('|').Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
                }
                else
                {
                    // The comparison is case-insensitive through ToLower. This argument opens the
                    // developer window and skips file handling.
                    if (args.First().ToLower() == "netpowermdtest")
                    {
                        AppManager.Current.OpenDevWindow();
                        return;
                    }
                    // One argument, or three or more, are all treated as files to open in PDF
                    // editing, as when a file is double-clicked.
                    App.ExeAction = ConvertType.PDFEdit.ToString();
                    App.AssociateFiles = args;
                    // The analytics report is wrapped separately so a failure there cannot stop
                    // the files from opening.
                    try
                    {
                        BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Double_Click_to_Open", "Begin", "");
                    }
                    catch (Exception)
                    {
                    }
                }

                UIEx.RunOnUI(() =>
                {
                    ViewModelLocator.Instance.Main.HandleRightMenuEvent();
                });
            }
            catch (Exception ex)
            {
                TorlavexDev.Logger.Error(ex, nameof(HandleArgs));
            }

        }

        /// <summary>
        /// Runs while the splash window from CreateStartupWindow is displayed; always returns true.
        /// </summary>
        protected override async Task<bool> StartupWindowLoadingHandler()
        {
            OpenAIChatProvider.Initializer(config =>
            {
                config.APIKEY = Resources.Resource.ResourceManager.GetString("Key");
            });
            PdfCommon.Initialize("YOUR_PDF_SDK_LICENSE_KEY", null, null);
            // Font loading starts on a background task. It is awaited only when an .ofd file is
            // among the arguments, so other launches do not wait for it, and it keeps running
            // after startup.
            var waitFontInit = Task.Run(() =>
            {
                org.ofdrw.converter.FontLoader.DEBUG = false;
                org.ofdrw.converter.FontLoader.getInstance();
            });

            var startupArgs = Args;
            if (startupArgs != null)
            {
                // The extension check is case-insensitive, so "A.OFD" also waits for the fonts.
                if (startupArgs.Any(p => p.EndsWith(".ofd", StringComparison.OrdinalIgnoreCase)))
                {
                    await waitFontInit;
                }
                else
                {
                    await Task.Delay(100);
                }
            }
            else
            {
                await Task.Delay(100);
            }
            return await Task.FromResult(true);
        }

        protected override void OnException(AppExceptionEventArgs e)
        {
            // Setting Handled keeps the app running after an unhandled exception; the exception is
            // only logged at fatal level.
            e.Handled = true;
            TorlavexDev.Logger.Fatal($"捕获到未处理的异常 - {e.Exception}", nameof(OnException));
        }

        protected override void OnStartupConfiguration()
        {
            var info = new AppInfo()
            {
                AppIcon = ApplicationInformation.AppIcon,
                AppName = ApplicationInformation.AppName,
                Version = ApplicationInformation.AppVersion,
                Package = ApplicationInformation.PackageName,
                AnalysisPackage = ApplicationInformation.PackageName2,
                Platform = ApplicationInformation.Platform,
                TorlavexApiKey = ApplicationInformation.TorlavexApiKey,
            };
            // Writes the platform into the exe's .config file before the app config is registered;
            // failures there are logged and do not stop startup.
            SavePlatformToConfig();
            UITheme.Current.Colors.PrimaryColor = UIColorConverter.ToColor("#FF6D00");
            UITheme.Current.Parameters.ControlsCornerRadius = new CornerRadius(6);
            AppManager.Current.SetAppConfig(new AppConfig()
            {
                AppInfo = info,
                ABTestConfig = new ABTestConfig()
                {
                    DownloadUrl = ApplicationInformation.ABTestUrl,
                },
                SemInstallerNameFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFConvertInstall", "DownExeName.txt"),
                SemApiConfigUrl = "http://scannerfeedback.vendor-site.example/PDFInstall-Config.json",
                CompanyInfo = new CompanyInfo()
                {
                    CompanyEntity = ApplicationInformation.CompanyEntity,
                },
            });

            // Legal links depend on two choices. Culture names starting with "zh", such as "zh-CN"
            // or "zh-TW", get the Chinese pages, and all other cultures get English.
            // PublishPlatform.Windows gets its own set, and every other platform shares one.
            if (CultureInfo.CurrentCulture.Name.StartsWith("zh", StringComparison.OrdinalIgnoreCase))
            {
                if (ApplicationInformation.Platform == PublishPlatform.Windows)
                {
                    AppManager.Current.LegalInfo.UserAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/protocol_windows_cn.html";
                    AppManager.Current.LegalInfo.PrivacyPolicyUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/policy_windows_cn.html";
                    AppManager.Current.LegalInfo.VipAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/subscription_instructions_windows.html";
                    AppManager.Current.LegalInfo.PromotionAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/coupon_rules_windows.html";
                }
                else
                {
                    AppManager.Current.LegalInfo.UserAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/protocol_other_cn.html";
                    AppManager.Current.LegalInfo.PrivacyPolicyUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/policy_other_cn.html";
                    AppManager.Current.LegalInfo.VipAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/subscription_instructions_other.html";
                    AppManager.Current.LegalInfo.PromotionAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/coupon_rules_other.html";
                }
            }
            else
            {
                if (ApplicationInformation.Platform == PublishPlatform.Windows)
                {
                    AppManager.Current.LegalInfo.UserAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/protocol_windows_en.html";
                    AppManager.Current.LegalInfo.PrivacyPolicyUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/policy_windows_en.html";
                    AppManager.Current.LegalInfo.VipAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/subscription_instructions_windows_en.html";
                    AppManager.Current.LegalInfo.PromotionAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/wonderfulApps/windows.vendor.pdfConvert/coupon_rules_windows_en.html";

                }
                else
                {
                    AppManager.Current.LegalInfo.UserAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/protocol_other_en.html";
                    AppManager.Current.LegalInfo.PrivacyPolicyUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/policy_other_en.html";
                    AppManager.Current.LegalInfo.VipAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/subscription_instructions_other_en.html";
                    AppManager.Current.LegalInfo.PromotionAgreementUrl =
                        "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/coupon_rules_other_en.html";

                }
            }

            // Subscribed once here during startup configuration, so each completed payment adds
            // points through Payment_PayEvent only once.
            AppManager.Current.Payment.PayEvent += Payment_PayEvent;
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the UI thread. The flag is set only when the
        /// main window's DataContext is a MainViewModel, the A/B role is "B" and the platform is
        /// Android or IOS.
        /// </summary>
        private void Current_AnalysisAndABTestInitComplated(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {

                if (System.Windows.Application.Current.MainWindow.DataContext is MainViewModel main)
                {
                    main.DoubaoPromotion =
                         AppManager.Current.ABTest.IsRole("DoubaoPromotionEnable", "B") &&
                         (AppManager.Current.AppInfo.Platform == PublishPlatform.Android ||
                          AppManager.Current.AppInfo.Platform == PublishPlatform.IOS);
                }
            });
        }

        /// <summary>
        /// Stores the platform name as "PackageChannel" in the executable's appSettings, adding the
        /// key if missing. The method returns without a change when the assembly location is empty
        /// (for example, an assembly loaded from bytes), when the file is missing, or when its
        /// .config cannot be written.
        /// </summary>
        private static void SavePlatformToConfig()
        {
            try
            {
                var assemblyPath = Assembly.GetExecutingAssembly().Location;
                if (string.IsNullOrEmpty(assemblyPath))
                {
                    return;
                }

                if (!File.Exists(assemblyPath))
                {
                    return;
                }

                if (!ACLHelper.FileCanWrite(assemblyPath + ".config"))
                {
                    return;
                }

                var cfa = ConfigurationManager.OpenExeConfiguration(assemblyPath);
                if (cfa.AppSettings.Settings.AllKeys.Contains("PackageChannel"))
                {
                    cfa.AppSettings.Settings["PackageChannel"].Value = ApplicationInformation.Platform.ToString();
                }
                else
                {
                    cfa.AppSettings.Settings.Add("PackageChannel", ApplicationInformation.Platform.ToString());
                }
                cfa.Save();
            }
            catch (Exception ex)
            {
                TorlavexDev.Logger.Error(ex, nameof(SavePlatformToConfig));
            }
        }

        /// <summary>
        /// Reads A/B test items from a JSON resource built into the assembly. A missing resource,
        /// invalid JSON or a null result (AddRange throws on null) is logged and gives an empty
        /// array rather than an exception.
        /// </summary>
        ABTestItem[] GetLocalABTest()
        {
            var result = new List<ABTestItem>();
            try
            {
                using (var stream = Application.GetResourceStream(new Uri("/PDFConverter;component/Resources/PdfConvert_ABTest_NewVersion.json", UriKind.RelativeOrAbsolute)).Stream)
                using (var reader = new StreamReader(stream))
                {
                    var content = reader.ReadToEnd();
                    var temps = JsonConvert.DeserializeObject<List<ABTestItem>>(content);
                    result.AddRange(temps);

                }
            }
            catch (Exception ex)
            {
                TorlavexDev.Logger.Error(ex, nameof(GetLocalABTest));
            }
            return result.ToArray();
        }

        private void Payment_GoodsWindowClosed1(object sender, GoodsWindowClosedEventArgs e)
        {
        }

        /// <summary>
        /// The whole start is skipped when a debugger is attached, or when a PCProcessDaemon
        /// process already exists. In that case PCAnomalyDetection is not checked either.
        /// </summary>
        void WindowsEventLogMonitorStartEx()
        {
            // 调试时不启动
            if (Debugger.IsAttached)
            {
                return;
            }
            if (Process.GetProcessesByName("PCProcessDaemon").Length > 0)
            {
                return;
            }

            //启动进程守护
            Task.Run(() =>
            {
                // Each launch has its own try, so a failure starting the daemon still lets the
                // anomaly detection process start. Both run hidden, without a console window, from
                // the app's base directory.
                try
                {
                    var filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PCProcessDaemon.exe");

                    if (File.Exists(filename))
                    {
                        Process.Start(new ProcessStartInfo()
                        {
                            FileName = filename,
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden,
                        });
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }

                try
                {
                    var filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PCAnomalyDetection.exe");
                    // This process starts only when none with its name is running and its exe is
                    // present beside the app.
                    if (Process.GetProcessesByName("PCAnomalyDetection").Length == 0 && File.Exists(filename))
                    {
                        Process.Start(new ProcessStartInfo()
                        {
                            FileName = filename,
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden,
                        });
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            });
        }


        /// <summary>
        /// Skips the start if any FileWatcherApp process is running; otherwise it starts the exe
        /// from the base directory, hidden, on a background task. Errors go only to Trace.
        /// </summary>
        private void FileWatcherStart()
        {
            if (Process.GetProcessesByName("FileWatcherApp").Length > 0)
            {
                return;
            }

            //启动文件监控
            Task.Run(() =>
            {
                try
                {
                    var filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileWatcherApp.exe");

                    if (File.Exists(filename))
                    {
                        Process.Start(new ProcessStartInfo()
                        {
                            FileName = filename,
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden,
                        });
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            });

        }


        /// <summary>
        /// Kills every local process with either name, including ones this app did not start.
        /// </summary>
        void WindowsEventLogMonitorStopEx()
        {
            var listProcessDaemon = System.Diagnostics.Process.GetProcessesByName("PCProcessDaemon");
            var listAnomalyDetection = System.Diagnostics.Process.GetProcessesByName("PCAnomalyDetection");
            foreach (var item in listProcessDaemon)
            {
                item.Kill();
            }
            foreach (var item in listAnomalyDetection)
            {
                item.Kill();
            }
        }

        /// <summary>
        /// 获取跳转权益页的url
        /// </summary>
        /// <returns></returns>
        public string GetRuleUrlMethod()
        {
            // Only the two known ServiceQrcodeType values have a page. Any other value returns an
            // empty string, which callers must handle.
            switch (AppManager.Current.ServiceQrcodeType)
            {
                case ServiceQrcodeType.Lantanex:
                    return "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/coupon_rules_windows.html";
                case ServiceQrcodeType.Brivaria:
                    return "https://policy.vendor-site.example/moreapps/privacy_policy/windows.partner.pdfConvert/coupon_rules_windows.html";
                default:
                    return "";
            };
        }


        /// <summary>
        /// 跳转协议url
        /// </summary>
        /// <returns></returns>
        public string GetMembershipAgreementUrlMethod()
        {
            // Same mapping as GetRuleUrlMethod, but for the membership agreement page; unknown
            // types give an empty string.
            switch (AppManager.Current.ServiceQrcodeType)
            {
                case ServiceQrcodeType.Lantanex:
                    return "https://policy.vendor-site.example/moreapps/privacy_policy/windows.vendor.pdfConvert/subscription_instructions_windows.html";
                case ServiceQrcodeType.Brivaria:
                    return "https://policy.vendor-site.example/moreapps/privacy_policy/windows.partner.pdfConvert/subscription_instructions_windows.html";
                default:
                    return "";
            };
        }
        //弹框优惠券是否领取
        public bool IsCouponClaimed { get; set; } = false;



        /// <summary>
        /// Returns how long the coupon countdown should run and sets IsCouponClaimed. A nonzero
        /// time is taken as ticks, for example 36,000,000,000 ticks gives one hour, and no stored
        /// time is read. With time 0, the countdown is measured from the stored "CouponTime"
        /// trigger.
        /// </summary>
        public TimeSpan StartTimeMethod(long time = 0, bool restartWhenExpired = false)
        {
            var startTimeSpan = TimeSpan.FromHours(24);
            if (time == 0)
            {
                // 首次启动存储启动时间 并且 指示已领取优惠券
                if (FrequencyController.Instance.TryGetLastTriggerTime("CouponTime", out var couponTime))
                {
                    // Remaining time is the trigger time plus 24 hours minus now. Example: a
                    // trigger 20 hours ago leaves 4 hours and marks the coupon claimed; a trigger
                    // 30 hours ago gives a negative value, which is clamped to zero.
                    TimeSpan timePast = couponTime.AddHours(24) - DateTime.Now;
                    if (timePast < TimeSpan.Zero)
                    {
                        timePast = TimeSpan.Zero;
                    }

                    if (timePast > TimeSpan.Zero)
                    {
                        IsCouponClaimed = true;
                        startTimeSpan = timePast;
                    }
                    else
                    {
                        // After the window has expired, restartWhenExpired records a new trigger
                        // now and starts a fresh 24-hour countdown. Without it, the method reports
                        // unclaimed with zero time left.
                        if (restartWhenExpired)
                        {
                            FrequencyController.Instance.MarkTriggered("CouponTime");
                            IsCouponClaimed = true;
                            startTimeSpan = TimeSpan.FromHours(24);
                        }
                        else
                        {
                            IsCouponClaimed = false;
                            startTimeSpan = TimeSpan.Zero;
                        }
                    }

                }
                else
                {
                    // With no trigger stored, this is the first run: the current time is recorded
                    // and the default 24 hours is returned.
                    FrequencyController.Instance.MarkTriggered("CouponTime");
                    IsCouponClaimed = true;
                }
            }
            else
            {
                startTimeSpan = TimeSpan.FromTicks(time);
            }
            return startTimeSpan;
        }
    }
}
