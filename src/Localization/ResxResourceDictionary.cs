/*
 * Fills a WPF resource dictionary with the string entries for one culture, taken from the
 * resources embedded in this assembly, so that XAML can look them up by key. The constructor loads
 * the default "zh-CN" set, and setting CultureName replaces the whole contents with the chosen
 * culture's strings.
 */
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Windows;

namespace PDFConverter.Localization
{
    public sealed class ResxResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Shared by every instance; it reads the "PDFConverter.Localization.Strings" resources
        /// from this assembly.
        /// </summary>
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("PDFConverter.Localization.Strings",
                typeof(ResxResourceDictionary).Assembly);

        public string CultureName
        {
            get => _cultureName;
            set
            {
                // A null or blank value falls back to "zh-CN", so the culture lookup always gets a
                // name.
                _cultureName = string.IsNullOrWhiteSpace(value) ? "zh-CN" : value;
                LoadResources();
            }
        }

        private string _cultureName = "zh-CN";

        public ResxResourceDictionary()
        {
            LoadResources();
        }

        private void LoadResources()
        {
            var culture = CultureInfo.GetCultureInfo(_cultureName);
            // Because tryParents is true, a culture without its own resource set falls back to a
            // parent culture's set.
            var resourceSet = ResourceManager.GetResourceSet(culture, true, true);

            // Clearing comes before the null check, so a culture with no set leaves the dictionary
            // empty rather than keeping old strings.
            Clear();
            if (resourceSet == null)
            {
                return;
            }

            foreach (DictionaryEntry entry in resourceSet)
            {
                // Only string-to-string entries are copied; other resource types are skipped.
                if (entry.Key is string key && entry.Value is string value)
                {
                    this[key] = value;
                }
            }
        }
    }
}
