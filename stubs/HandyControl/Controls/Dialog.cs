// Stand-in for HandyControl's Dialog: shows a view in a small window owned by the window the token
// names; DialogExtension (Tools.Extension) hands its view model in and waits for its result.
using System;
using System.Windows;
using HandyControl.Tools;

namespace HandyControl.Controls
{
    public class Dialog
    {
        private readonly Window window;

        private Dialog(object content, Window owner)
        {
            window = new Window
            {
                Content = content,
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            window.Closed += (s, e) => Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The view shown in the dialog.</summary>
        public object Content => window.Content;

        public event EventHandler Closed;

        /// <summary>Creates a T and shows it over the window named by token (the active window if none is).</summary>
        public static Dialog Show<T>(string token = "") where T : new()
        {
            var dialog = new Dialog(new T(), WindowHelper.GetWindow(token));
            dialog.window.Show();
            return dialog;
        }

        public void Close() => window.Close();

        /// <summary>Names a window as the owner of the dialogs shown with that token.</summary>
        public static readonly DependencyProperty TokenProperty =
            DependencyProperty.RegisterAttached("Token", typeof(string), typeof(Dialog), new PropertyMetadata(null));

        public static string GetToken(DependencyObject element) => (string)element.GetValue(TokenProperty);

        public static void SetToken(DependencyObject element, string value) => element.SetValue(TokenProperty, value);
    }
}
