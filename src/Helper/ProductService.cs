/*
 * Backs an about and settings view: ProductService exposes localized labels, contact values,
 * version text and two user preferences for data binding, and fills an observable list of
 * ProductModel items from a Products.json file beside the executable. The constructor subscribes
 * to collection and language-change events and then starts the product load on a background task,
 * so the list fills after construction returns. The current language is kept in _language as a
 * normalized lower-case prefix code. LanguageChangedEventHandler updates it, raises change
 * notifications for the dependent properties and re-localizes each loaded product, falling back to
 * the "en" entry when a language is absent.
 */
using Torlavex.AppBase;
using Torlavex.Common.TorlavexDev;
using Torlavex.Models.App;
using Newtonsoft.Json;
using ProcessBridge;
using ComRegister;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 产品信息model
    /// </summary>
    public class ProductInformationModel
    {
        /// <summary>
        /// One language's text for a product; instances are the values of
        /// ProductModel.MultiLanguageDictionary, keyed by language code such as "en".
        /// </summary>
        [JsonProperty("DisplayName")]
        public string DisplayName { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// 产品Model
    /// </summary>
    public class ProductModel: INotifyPropertyChanged
    {
        private string _displayName;

        [JsonProperty("FieldName")]
        public string FieldName { get; set; }

        /// <summary>
        /// DisplayName and Description carry no JsonProperty attribute; ProductService copies them
        /// from MultiLanguageDictionary, and each setter raises PropertyChanged so bound text
        /// refreshes when the language changes.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }

            set
            {
                _displayName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayName"));
            }
        }

        private string _description;

        public string Description
        {
            get { return _description; }

            set
            {
                _description = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
            }
        }

        /// <summary>
        /// 产品官网链接
        /// </summary>
        [JsonProperty("ProductHyperLink")]
        public string ProductHyperLink { get; set; }

        /// <summary>
        /// 产品多语言介绍
        /// </summary>
        [JsonProperty("MultiLanguageDictionary")]
        public Dictionary<string, ProductInformationModel> MultiLanguageDictionary { get; set; }

        /// <summary>
        /// 产品Logo
        /// </summary>
        [JsonProperty("ThumbBase64")]
        public string ThumbBase64 { get; set; }

        /// <summary>
        /// 产品Logo转换
        /// </summary>
        public BitmapSource ThumbBitmapSource
        {
            get
            {
                // Blank or missing ThumbBase64 yields null instead of an image.
                if (string.IsNullOrWhiteSpace(ThumbBase64))
                    return null;

                // Decoding happens on every read, producing a new BitmapImage each time; text that
                // isn't valid Base64 throws FormatException here.
                byte[] imageByte = System.Convert.FromBase64String(ThumbBase64);

                BitmapImage img = new BitmapImage();
                img.BeginInit();
                // The stream is assigned between BeginInit and EndInit, as BitmapImage requires
                // for initialization properties, and EndInit then decodes it.
                img.StreamSource = new System.IO.MemoryStream(imageByte);
                img.EndInit();

                return img;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// 公司&产品信息服务
    /// </summary>
	public class ProductService : BaseService
    {
        /// <summary>
        /// 获取公司介绍数据
        /// </summary>
        private TitleModel GetInformationData
        {
            get
            {
                // Returns null until _companyInformationDictionary has entries; the dictionary is
                // filled by CompanyInformationInitAsync.
                if (_companyInformationDictionary.Count == 0)
                    return null;

                if (_companyInformationDictionary.ContainsKey(_language))
                {
                    return _companyInformationDictionary[_language];
                }

                // Any language without its own entry, for example "it", falls back to the "en"
                // titles.
                return _companyInformationDictionary["en"];
            }
        }
        public string Developer
        {
            // Labels come from ResourceHelper by key; the matching _Value properties hold the
            // fixed values shown next to them.
            get { return ResourceHelper.LoadString("CompanyDeveloper"); }
        }

        public string Developer_Value
        {
            get { return "Sample Software Co., Ltd."; }
        }

        /// <summary>
        /// 官方网站
        /// </summary>
        public string WebSite
        {
            get { return ResourceHelper.LoadString("CompanyWebsite"); }
        }

        public string WebSite_Value
        {
            // Because _language is normalized, both "zh-CN" and "zh-TW" arrive here as "zh" and
            // get the Chinese address; every other code gets the default one.
            get { return ("zh" == _language ? "https://www.appvendor.example/cn" : "https://www.appvendor.example"); }
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email
        {
            get { return ResourceHelper.LoadString("CompanyEmail"); }
        }

        public string Email_Value
        {
            get { return "support@appvendor.example"; }
        }

        public string WxService_Value
        {
            get { return "示例Windows应用"; }
        }

        /// <summary>
        /// 电话
        /// </summary>
        public string Phone
        {
            get { return ResourceHelper.LoadString("CompanyPhone"); }
        }

        public string Phone_Value
        {
            get { return "+86 000 0000 0000"; }
        }

        public string AppVersion
        {
            get
            {
                var info = Assembly.GetExecutingAssembly().GetName();
                return "V" + info.Version.ToString();
            }
        }

        /// <summary>
        /// 隐私政策
        /// </summary>
        public string PrivacyPolicy
        {
            get { return ResourceHelper.LoadString("CompanyPrivacyPolicy"); }
        }

        public string PrivacyPolicy_Value
        {
            get
            {
                // Chosen on the same "zh" test as WebSite_Value; LanguageChangedEventHandler
                // raises a change for this property so the link updates.
                return ("zh" == _language ? "https://www.appvendor.example/moreapps/privacy_policy/PDFconverter/policy_cn.html" : "https://www.appvendor.example/moreapps/privacy_policy/PDFconverter2/policy_cn.html");
            }
        }

        /// <summary>
        /// 用户协议
        /// </summary>
        public string UserAgreement
        {
            get { return ResourceHelper.LoadString("CompanyUserAgreement"); }
        }

        public string UserAgreement_Value
        {
            // Same "zh" or other switch, and it is notified on language change together with its
            // label.
            get { return ("zh" == _language ? "https://www.appvendor.example/protocol/audioEditor/protocol_cn.html" : "https://www.appvendor.example/protocol/audioEditor/protocol_en.html"); }
        }

        /// <summary>
        /// 我们的产品
        /// </summary>
        public string OurProducts
        {
            get { return ResourceHelper.LoadString("CompanyOurProducts"); }
        }

        private string channelName;

        /// <summary>
        /// 所属商店名称
        /// </summary>
        public string ChannelName
        {
            get
            {
                // Computed from ApplicationInformation.Platform on first read and cached in
                // channelName; the cache is bypassed only while the platform text is empty.
                if (string.IsNullOrEmpty(channelName))
                    channelName = ApplicationInformation.Platform.ToString();

                return channelName;
            }
        }

        /// <summary>
        /// 更多应用可见性
        /// </summary>
        public Visibility MoreProductsVis
        {
            get
            {
                // Three listed PublishPlatform values hide the more-products section, and any
                // other platform shows it. This reads AppManager.Current.AppInfo.Platform, while
                // other members here read ApplicationInformation.Platform.
                if (AppManager.Current.AppInfo.Platform == PublishPlatform.华为应用市场HA || AppManager.Current.AppInfo.Platform == PublishPlatform.麒麟ARM市场 || AppManager.Current.AppInfo.Platform == PublishPlatform.腾讯软件开放平台OPEN)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Items are added only through Application.Current.Dispatcher.Invoke in ProductsInitAsync,
        /// so collection changes happen on the UI thread.
        /// </summary>
        public ObservableCollection<ProductModel> ProductsObservableCollection { get; set; } = new ObservableCollection<ProductModel>();

        /// <summary>
        /// Initialized before the constructor body runs, so members read during construction see
        /// the setting's language; the constructor assigns it again after subscribing to language
        /// changes.
        /// </summary>
        private string _language = NormalizeLanguage(SettingService.Instance.Language);

        /// <summary>
        /// 公司信息字典
        /// </summary>
        private Dictionary<string, TitleModel> _companyInformationDictionary = new Dictionary<string, TitleModel>();

        /// <summary>
        /// Starts false on the three excluded platforms regardless of the saved preference;
        /// elsewhere it takes the saved UserConfig value.
        /// </summary>
        private bool isDefaultOpenMethod = ApplicationInformation.Platform!=PublishPlatform.麒麟ARM市场 && ApplicationInformation.Platform != PublishPlatform.腾讯软件开放平台OPEN && ApplicationInformation.Platform != PublishPlatform.英伟达应用商场封装Win && GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IsDefaultOpenMethod;
        /// <summary>
        /// 设为默认打开方式
        /// </summary>
        public bool IsDefaultOpenMethod
        {
            get { return isDefaultOpenMethod; }
            set
            {
                isDefaultOpenMethod = value;
                // Persisted before any registration attempt, so the saved preference reflects the
                // user's choice even when the calls below throw.
                GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IsDefaultOpenMethod = isDefaultOpenMethod;
                OnPropertyChanged("IsDefaultOpenMethod");
                try
                {
                    // The daemon is told about the default-app setting only when the user isn't in
                    // role "b" of the named A/B test. Users in role "b" get only the local
                    // association change below.
                    if (!AppManager.Current.ABTest.IsRole("FileAssociateTest250207", "b"))
                    {
                        ProcessDaemonCommandClient.Instance.SendDefaultAppSetting("D7775730-691F-4F0B-AF2D-8A53C828A98F", isDefaultOpenMethod, true);
                    }
                    if (isDefaultOpenMethod)
                    {
                        PdfAssociationsHelper.Regist(false);
                    }
                    else
                    {
                        PdfAssociationsHelper.Unregist();
                    }
                }
                catch (Exception ex)
                {
                    // Failures from the A/B check, the daemon call or the association change are
                    // logged and swallowed, so the setter doesn't throw from them and the field
                    // keeps the new value.
                    Logger.Error(ex, "IsDefaultOpenMethod");
                }
            }
        }

        /// <summary>
        /// Read once from the saved config when the service is created; the setter writes changes
        /// straight back to UserConfig.
        /// </summary>
        private bool isClose2NotifyIcon= GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IsClose2NotifyIcon;
        public bool IsClose2NotifyIcon
        {
            get { return isClose2NotifyIcon; }
            set
            {
                isClose2NotifyIcon = value;
                GlobalConfig.GlobalConfig.PDFConverterConfig.UserConfig.IsClose2NotifyIcon = isClose2NotifyIcon;
                OnPropertyChanged("IsClose2NotifyIcon");
            }
        }

        public ProductService()
        {
            // Subscribed before the load starts, so each product added raises a change for
            // ProductsObservableCollection.
            ProductsObservableCollection.CollectionChanged += ProductsObservableCollection_CollectionChanged;
            SettingService.Instance.LanguageChangedHandler += LanguageChangedEventHandler;
            _language = NormalizeLanguage(SettingService.Instance.Language);
            // This async void call isn't awaited, so the constructor returns while products are
            // still loading in the background.
            ProductsInitAsync();
        }

        /// <summary>
        /// 公司介绍初始化
        /// </summary>
        private async void CompanyInformationInitAsync()
        {
            // Fills _companyInformationDictionary with section titles for eleven language codes on
            // a thread-pool thread. Dictionary.Add throws if the same code is added twice, so this
            // can succeed only once per instance.
            await Task.Run(() =>
             {
                 _companyInformationDictionary.Add("zh", new TitleModel("开发者", "产品官网", "邮箱", "电话", "隐私政策", "用户协议", "我们的产品"));
                 _companyInformationDictionary.Add("en", new TitleModel("Developer", "Product official website", "Mailbox", "Phone", "Privacy Policy", "User Agreement", "Our products"));
                 _companyInformationDictionary.Add("fr", new TitleModel("Les développeurs", "Site officiel du produit", "Boites aux lettres", "Téléphone", "Politique de confidentialité", "Accord de l'utilisateur", "Nos produits"));
                 _companyInformationDictionary.Add("de", new TitleModel("Entwickler", "Produkt offizielle Website", "Briefkasten", "Telefon", "Datenschutz-Bestimmungen", "Nutzungsbedingungen", "Unsere Produkte"));
                 _companyInformationDictionary.Add("vi", new TitleModel("Nhà phát triển", "Trang web chính thức của sản phẩm", "Hộp thư", "Điện thoại", "Chính sách bảo mật", "sự thỏa thuận của người dùng", "Sản phẩm của chúng tôi"));
                 _companyInformationDictionary.Add("pt", new TitleModel("Desenvolvedores", "Site oficial do produto", "Caixa de correio", "telefone", "Política de Privacidade", "Termo de Acordo do Usuário", "Nossos produtos"));
                 _companyInformationDictionary.Add("ru", new TitleModel("Разработчики", "Официальный сайт продукта", "Почтовый ящик", "Телефон", "политика конфиденциальности", "Пользовательское Соглашение", "Наши продукты"));
                 _companyInformationDictionary.Add("ja", new TitleModel("開発者", "製品公式サイト", "メールボックス", "電話", "個人情報保護方針", "ユーザー規約", "当社の製品"));
                 _companyInformationDictionary.Add("es", new TitleModel("Desarrolladores", "Sitio web oficial del producto", "Buzón", "Teléfono", "Política de privacidad", "Acuerdo del Usuario", "Nuestros productos"));
                 _companyInformationDictionary.Add("ko", new TitleModel("개발자", "제품 공식 웹 사이트", "사서함", "전화", "개인 정보 정책", "사용자 동의", "우리의 제품"));
                 _companyInformationDictionary.Add("th", new TitleModel("นักพัฒนา", "เว็บไซต์อย่างเป็นทางการของผลิตภัณฑ์", "ตู้จดหมาย", "โทรศัพท์", "นโยบายความเป็นส่วนตัว", "ข้อตกลงการใช้", "ผลิตภัณฑ์ของเรา"));
             });
        }

        /// <summary>
        /// 产品信息初始化
        /// </summary>
        private async void ProductsInitAsync()
        {
            await Task.Run(() =>
            {
                // Products.json is read from the application's base directory; when the file is
                // absent nothing is added and the list stays empty.
                string filename = AppDomain.CurrentDomain.BaseDirectory + "\\Products.json";
                if (System.IO.File.Exists(filename))
                {
                    //1.从json文件中加载产品信息
                    var documents = Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<ProductModel>>(System.IO.File.ReadAllText(filename));

                    // The language setting is read again here rather than taken from _language, so
                    // its value at load time is the one used.
                    string language = NormalizeLanguage(SettingService.Instance.Language);

                    if (language != null)
                        foreach (var product in documents)
                        {
                            // Products are localized on the worker thread before being added, so
                            // each item enters the collection with its text already set. A product
                            // whose dictionary lacks the language uses its "en" entry; for
                            // example, "pt" falls back when only "en" and "zh" exist.
                            if (product.MultiLanguageDictionary.ContainsKey(language))
                            {
                                product.DisplayName = product.MultiLanguageDictionary[language].DisplayName;
                                product.Description = product.MultiLanguageDictionary[language].Description;
                            }
                            else// 兜底语言设置为英语
                            {
                                product.DisplayName = product.MultiLanguageDictionary["en"].DisplayName;
                                product.Description = product.MultiLanguageDictionary["en"].Description;
                            }

                            //2.产品信息加入到观察者集合中
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Invoke blocks the worker until the UI thread has added the item,
                                // which keeps items in file order and keeps collection changes on
                                // the thread that owns the bound view.
                                ProductsObservableCollection.Add(product);
                            });
                        }
                }
            });
        }

        private void ProductsObservableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raises a change for the collection property itself on every add, remove or reset.
            OnPropertyChanged("ProductsObservableCollection");
        }

        private void LanguageChangedEventHandler(string region)
        {
            // region is overwritten with the normalized code so the product loop below matches
            // dictionary keys; for example, "en-GB" becomes "en".
            _language = NormalizeLanguage(region);
            region = _language;
            // Only labels and language-dependent link properties are notified; Developer_Value,
            // Email_Value and Phone_Value don't depend on the language.
            OnPropertyChanged("Developer");
            OnPropertyChanged("WebSite");
            OnPropertyChanged("Email");
            OnPropertyChanged("Phone");
            OnPropertyChanged("PrivacyPolicy");
            OnPropertyChanged("PrivacyPolicy_Value");
            OnPropertyChanged("UserAgreement");
            OnPropertyChanged("UserAgreement_Value");
            OnPropertyChanged("OurProducts");

            OnPropertyChanged("WebSite_Value");

            // Each product setter raises its own PropertyChanged, so bound product text refreshes
            // without replacing items in the collection.
            foreach (var product in ProductsObservableCollection)
            {
                if (product.MultiLanguageDictionary.ContainsKey(region))
                {
                    product.DisplayName = product.MultiLanguageDictionary[region].DisplayName;
                    product.Description = product.MultiLanguageDictionary[region].Description;
                }
                else// 兜底语言设置为英语
                {
                    product.DisplayName = product.MultiLanguageDictionary["en"].DisplayName;
                    product.Description = product.MultiLanguageDictionary["en"].Description;
                }
            }
        }

        private static string NormalizeLanguage(string cultureName)
        {
            // Keeps the part before the first hyphen, lower-cased: "zh-CN" gives "zh", "PT-br"
            // gives "pt", and null, empty or whitespace give "en".
            return string.IsNullOrWhiteSpace(cultureName) ? "en" : cultureName.Split('-')[0].ToLowerInvariant();
        }
    }
}
