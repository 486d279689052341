namespace PDFConverter.Models
{
    /// <summary>
    /// A language the program's strings come in: its culture name and the name shown for it.
    /// </summary>
    public class LanguageModel
    {
        public LanguageModel(string regionCode, string displayName)
        {
            RegionCode = regionCode;
            DisplayName = displayName;
        }

        /// <summary>Culture name, e.g. "zh-CN".</summary>
        public string RegionCode { get; }

        public string DisplayName { get; }
    }
}
