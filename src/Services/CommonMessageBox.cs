using PDFConverter.Views.ToolView;
using System.Threading.Tasks;
using System.Windows;

namespace PDFConverter.Services
{
    /// <summary>
    /// Shows a CommonMessageBoxWindow over the main window, from any thread. An empty button text
    /// keeps the window's default ("确定" / "取消"). The result is true for confirm, false for
    /// cancel, null when the window was closed otherwise.
    /// </summary>
    public static class CommonMessageBox
    {
        public static bool? Show(string message, CommonMessageBoxIcon icon, string txtOk = "", string txtCancel = "", bool hasCancel = true)
        {
            return ShowAndWait(message, icon, txtOk, txtCancel, hasCancel);
        }

        public static bool? ShowAndWait(string message, CommonMessageBoxIcon icon, string txtOk = "", string txtCancel = "", bool hasCancel = true)
        {
            var application = Application.Current;
            if (application == null)
                return null;
            return application.Dispatcher.Invoke(() =>
            {
                var window = new CommonMessageBoxWindow(message, icon, txtOk, txtCancel, hasCancel);
                var owner = application.MainWindow;
                if (owner != null && owner != window && owner.IsVisible)
                {
                    window.Owner = owner;
                }
                window.ShowDialog();
                return window.Result;
            });
        }

        public static Task<bool?> ShowAsync(string message, CommonMessageBoxIcon icon, string txtOk = "", string txtCancel = "", bool hasCancel = true)
        {
            return Task.FromResult(ShowAndWait(message, icon, txtOk, txtCancel, hasCancel));
        }
    }
}
