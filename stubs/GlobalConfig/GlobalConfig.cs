// Stand-in for the outside library GlobalConfig, which no registry serves: the program's settings.
// The user settings its callers read and set are kept in UserConfig.json under the user's
// application-data folder (PDFConverter), read on first use and written on every change; the
// temporary ones live only as long as the process.
using System;
using System.IO;
using Newtonsoft.Json;

namespace GlobalConfig
{
    public static class GlobalConfig
    {
        public static PDFConverterConfig PDFConverterConfig { get; } = new PDFConverterConfig();

        public static TemporaryVariableConfig TemporaryVariableConfig { get; } = new TemporaryVariableConfig();
    }

    public class PDFConverterConfig
    {
        private readonly Lazy<UserConfig> _userConfig = new Lazy<UserConfig>(UserConfig.Load);

        public UserConfig UserConfig => _userConfig.Value;
    }

    /// <summary>
    /// Values set during this run only, never saved.
    /// </summary>
    public class TemporaryVariableConfig
    {
        /// <summary>
        /// Set once the user has used a feature in this run.
        /// </summary>
        public bool IsUsingFeatures { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class UserConfig
    {
        private static readonly object s_lock = new object();

        private string _defaultSavePath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        private bool _incognitoMode;
        private bool _isClose2NotifyIcon;
        private bool _isDefaultOpenMethod;
        private bool _isShowCloseTip = true;
        private int _noOpenCommentJump;
        private bool _loading;

        /// <summary>
        /// The file the settings are kept in.
        /// </summary>
        public static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFConverter", "UserConfig.json");

        [JsonProperty]
        public string DefaultSavePath { get => _defaultSavePath; set => Set(ref _defaultSavePath, value); }

        [JsonProperty]
        public bool IncognitoMode { get => _incognitoMode; set => Set(ref _incognitoMode, value); }

        [JsonProperty]
        public bool IsClose2NotifyIcon { get => _isClose2NotifyIcon; set => Set(ref _isClose2NotifyIcon, value); }

        [JsonProperty]
        public bool IsDefaultOpenMethod { get => _isDefaultOpenMethod; set => Set(ref _isDefaultOpenMethod, value); }

        [JsonProperty]
        public bool IsShowCloseTip { get => _isShowCloseTip; set => Set(ref _isShowCloseTip, value); }

        /// <summary>
        /// 1 once the user chose not to be asked again about the comment jump.
        /// </summary>
        [JsonProperty]
        public int NoOpenCommentJump { get => _noOpenCommentJump; set => Set(ref _noOpenCommentJump, value); }

        internal static UserConfig Load()
        {
            var config = new UserConfig();
            try
            {
                if (File.Exists(FilePath))
                {
                    config._loading = true;
                    JsonConvert.PopulateObject(File.ReadAllText(FilePath), config);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
            {
                // An unreadable file leaves the defaults; the next change writes a good one.
            }
            finally
            {
                config._loading = false;
            }
            return config;
        }

        private void Set<T>(ref T field, T value)
        {
            field = value;
            if (!_loading)
                Save();
        }

        private void Save()
        {
            try
            {
                lock (s_lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The value stays in force for this run even when it can't be written.
            }
        }
    }
}
