/*
 * Backs a password prompt for a file. SureCommand passes the text from the window's password box
 * to a caller-set delegate and closes the dialog with a true result when the delegate accepts it.
 * CancelCommand clears Password and closes without setting a result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Views;
using System.IO;

namespace PDFConverter.ViewModel
{
    public class PasswordInputViewModel : ObservableObject
    {
        public PasswordInputSureDelegate SureDelegate { get; set; }
        private string _password;
        private FileInfo _fileInfo;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public FileInfo FileInfo
        {
            get { return _fileInfo; }
            set { SetProperty(ref _fileInfo, value); }
        }

        public RelayCommand<PasswordInputWindow> CancelCommand { get; set; }
        public RelayCommand<PasswordInputWindow> SureCommand { get; set; }
        /// <summary>
        /// Holds the last delegate result across attempts; with no delegate set, it keeps its
        /// previous value, which starts as true.
        /// </summary>
        public bool isSeccess = true;
        public PasswordInputViewModel()
        {
            CancelCommand = new RelayCommand<PasswordInputWindow>(Cancel);
            SureCommand = new RelayCommand<PasswordInputWindow>(Sure);
        }

        public void Cancel(PasswordInputWindow window)
        {
            Password = null;
            window.Close();
        }

        /// <summary>
        /// Reads the text box directly instead of the Password property. An empty entry returns
        /// with the window still open, and a rejected password also leaves it open for another try.
        /// </summary>
        public void Sure(PasswordInputWindow window)
        {
            if (string.IsNullOrEmpty(window.passwordTb.Text))
                return;

            if (SureDelegate != null)
            {
                isSeccess = SureDelegate(FileInfo, window.passwordTb.Text);
            }
            if (isSeccess)
            {
                window.DialogResult = true;
                window.Close();

            }
        }

        // 定义一个委托
        public delegate bool PasswordInputSureDelegate(FileInfo fileInfo, string password);

    }
}
