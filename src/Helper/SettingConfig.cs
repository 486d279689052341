using System;
using System.IO;

namespace PDFConverter.Helper
{
    /// <summary>
    /// Usage facts kept between runs: how often and since when the program is started, and when the
    /// user first opened the VIP offer. Each process start counts as one launch (on first use).
    /// </summary>
    public class SettingConfig
    {
        private const string FirstLaunchKey = "FirstLaunch";
        private const string FirstVisitVipKey = "FirstVisitVip";

        private static readonly Lazy<SettingConfig> s_instance = new Lazy<SettingConfig>(() => new SettingConfig());

        public static SettingConfig Instance => s_instance.Value;

        private SettingConfig()
        {
            if (!FrequencyController.Instance.TryGetLastTriggerTime(FirstLaunchKey, out _))
            {
                FrequencyController.Instance.MarkTriggered(FirstLaunchKey);
            }
            LaunchTimes = CountLaunch();
        }

        /// <summary>Whole days since the first launch.</summary>
        public int LaunchDays => FrequencyController.Instance.GetDaysSinceLastTrigger(FirstLaunchKey);

        /// <summary>Launches so far, this one included.</summary>
        public int LaunchTimes { get; }

        public bool IsVip() => SettingService.Instance.IsVip;

        /// <summary>Records the first time the user opened the VIP offer; later visits keep that time.</summary>
        public static void SaveFirstVisitVip()
        {
            if (!FrequencyController.Instance.TryGetLastTriggerTime(FirstVisitVipKey, out _))
            {
                FrequencyController.Instance.MarkTriggered(FirstVisitVipKey);
            }
        }

        private static int CountLaunch()
        {
            try
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PDFConverter");
                Directory.CreateDirectory(folder);
                var file = Path.Combine(folder, "launch.count");
                int.TryParse(File.Exists(file) ? File.ReadAllText(file) : "0", out var count);
                count++;
                File.WriteAllText(file, count.ToString());
                return count;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}
