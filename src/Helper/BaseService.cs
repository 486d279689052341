/*
 * Gives bindable services a way to raise property-change notices, and holds one language's
 * company-page captions as an immutable set of strings.
 */
using System.ComponentModel;

namespace PDFConverter.Helper
{
    /// <summary>Base of the bindable services (ProductService): raises PropertyChanged by name.</summary>
    public class BaseService : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derived setters pass the property's name; while no handler is attached the event is null
        /// and nothing is raised.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The company page's captions in one language, in the order ProductService lists them.</summary>
    public class TitleModel
    {
        /// <summary>
        /// All seven arguments are strings taken by position, so swapping two of them compiles
        /// without error and puts captions under the wrong labels.
        /// </summary>
        public TitleModel(string developer, string webSite, string email, string phone, string privacyPolicy, string userAgreement, string ourProducts)
        {
            Developer = developer;
            WebSite = webSite;
            Email = email;
            Phone = phone;
            PrivacyPolicy = privacyPolicy;
            UserAgreement = userAgreement;
            OurProducts = ourProducts;
        }

        public string Developer { get; }
        public string WebSite { get; }
        public string Email { get; }
        public string Phone { get; }
        public string PrivacyPolicy { get; }
        public string UserAgreement { get; }
        public string OurProducts { get; }
    }
}
