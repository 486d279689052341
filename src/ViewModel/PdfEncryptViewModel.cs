using PDFConverter.Enums;
using PDFConverter.Views;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The encrypt page: every selected PDF gets the open password typed on the page.
    /// </summary>
    public class PdfEncryptViewModel : PdfPageViewModelBase
    {
        public PdfEncryptViewModel()
        {
            ShowConvertType = ConvertType.PDFEncrypt;
        }

        protected override string EventName => "PDF_Encrypt";

        private string password;
        public string Password
        {
            get => password;
            set
            {
                if (SetProperty(ref password, value))
                    ReprepareCompletedTask();
            }
        }

        /// <summary>
        /// No start without a password; the tasks take the page's password before they run.
        /// </summary>
        protected override async Task<bool> PassLimitAsync()
        {
            if (string.IsNullOrEmpty(Password))
            {
                new PromptInfoWindow("请输入密码") { Owner = Application.Current.MainWindow }.ShowDialog();
                return false;
            }
            foreach (var task in PdfList.ToList())
            {
                task.Password = Password;
            }
            return await base.PassLimitAsync();
        }
    }
}
