// Stand-in for HandyControl: finds the window that the MessageBox and Dialog stand-ins show over.
using System.Linq;
using System.Windows;

namespace HandyControl.Tools
{
    public static class WindowHelper
    {
        /// <summary>The active window of the application, else its main window (null without an application).</summary>
        public static Window GetActiveWindow()
        {
            var app = Application.Current;
            return app?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app?.MainWindow;
        }

        /// <summary>The open window whose name, class name or Dialog.Token is token, else the active window.</summary>
        public static Window GetWindow(string token)
        {
            var named = string.IsNullOrEmpty(token) ? null : Application.Current?.Windows.OfType<Window>()
                .FirstOrDefault(w => w.IsLoaded && (w.Name == token || w.GetType().Name == token || Controls.Dialog.GetToken(w) == token));
            return named ?? GetActiveWindow();
        }
    }
}
