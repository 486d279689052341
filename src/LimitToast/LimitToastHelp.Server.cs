using HandyControl.Controls;
using HandyControl.Tools.Extension;
using PDFConverter.View;
using PDFConverter.ViewModels;
using System.Threading.Tasks;

namespace PDFConverter.LimitToast
{
    public static partial class LimitToastHelp
    {
        /// <summary>
        /// 显示客服: shows the contact view over the main window and completes when it closes, with
        /// false (nothing is pending then). ShowWxServerViewModel.OnClose closes it from outside.
        /// </summary>
        public static async Task<bool> ShowWXServerAsync()
        {
            var dialog = Dialog.Show<ContactUsView>("MainWindow");
            ShowWxServerViewModel.CloseDialog = dialog.Close;
            try
            {
                return await dialog.GetResultAsync<bool>();
            }
            finally
            {
                ShowWxServerViewModel.CloseDialog = null;
            }
        }
    }
}
