using System.Windows;

namespace PDFConverter.Helper
{
    /// <summary>
    /// The current language's text for a resource key, from the application's resources (App.xaml
    /// merges the language strings).
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>The text for key; the key itself when no string resource has that key.</summary>
        public static string GetValue(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }
    }
}
