namespace PDFConverter.Helper
{
    /// <summary>
    /// Texts of the current language for code (LanguageHelper), with {0}-style arguments filled in.
    /// </summary>
    public static class ResourceHelper
    {
        public static string LoadString(string key, params object[] args)
        {
            var text = LanguageHelper.GetValue(key);
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
