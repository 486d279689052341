// Stands in for the maker's framework (Torlavex): its UI helpers and theme.
using System;
using System.Windows;
using System.Windows.Media;

namespace Torlavex.UI
{
    public static class UIEx
    {
        /// <summary>Runs func on the application's UI thread and returns its result.</summary>
        public static T RunOnUI<T>(Func<T> func)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? func() : dispatcher.Invoke(func);
        }

        /// <summary>Runs action on the application's UI thread: at once when already there, else waits for it.</summary>
        public static void RunOnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }

    public static class UIColorConverter
    {
        /// <summary>Parses "#RRGGBB", "#AARRGGBB" or a color name.</summary>
        public static Color ToColor(string text) => (Color)ColorConverter.ConvertFromString(text);
    }

    /// <summary>The theme the framework's own windows draw with.</summary>
    public class UITheme
    {
        public static UITheme Current { get; } = new UITheme();

        public UIThemeColors Colors { get; } = new UIThemeColors();

        public UIThemeParameters Parameters { get; } = new UIThemeParameters();
    }

    public class UIThemeColors
    {
        public Color PrimaryColor { get; set; }
    }

    public class UIThemeParameters
    {
        public CornerRadius ControlsCornerRadius { get; set; }
    }
}
