/*
 * Keeps, per string key, the last time something was triggered, and answers whether it may trigger
 * again under a once-ever, daily or interval rule. A lazily created singleton loads the records
 * from frequency.json in the local application data folder, and every change rewrites the whole
 * file. All public methods take one static lock, so the dictionary and the file stay consistent
 * across threads. CanTrigger only reads; a trigger is recorded only by MarkTriggered.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 记录
    /// </summary>
    public class FrequencyRecord
    {
        public DateTime LastTriggerTime { get; set; }
    }

    /// <summary>
    /// 频率控制
    /// </summary>
    public sealed class FrequencyController
    {
        /// <summary>
        /// Returned when no record exists, so a key that was never triggered reads the same as one
        /// triggered today.
        /// </summary>
        private const int DefaultElapsedDays = 0;
        private static readonly Lazy<FrequencyController> _instance =
            new Lazy<FrequencyController>(() => new FrequencyController());
        private static readonly object _lock = new object();
        private readonly string _filePath;
        private Dictionary<string, FrequencyRecord> _cache;

        public static FrequencyController Instance => _instance.Value;

        private FrequencyController()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PDFConverter");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            _filePath = Path.Combine(folder, "frequency.json");
            Load();
        }

        private void Load()
        {
            if (File.Exists(_filePath))
            {
                string json = File.ReadAllText(_filePath);
                // A file holding JSON null falls back to an empty dictionary. Malformed JSON
                // throws out of the constructor.
                _cache = JsonConvert.DeserializeObject<Dictionary<string, FrequencyRecord>>(json)
                    ?? new Dictionary<string, FrequencyRecord>();
            }
            else
            {
                _cache = new Dictionary<string, FrequencyRecord>();
            }
        }

        private void Save()
        {
            string json = JsonConvert.SerializeObject(_cache, Formatting.Indented);
            File.WriteAllText(_filePath, json);
        }

        public bool CanTrigger(string key, TriggerMode mode, TimeSpan? interval = null)
        {
            lock (_lock)
            {
                // An unknown key may always trigger, whatever the mode.
                if (!_cache.ContainsKey(key))
                    return true;

                var lastTrigger = _cache[key].LastTriggerTime;
                var now = DateTime.Now;

                switch (mode)
                {
                    case TriggerMode.OnceEver:
                        return false;

                    case TriggerMode.Daily:
                        // Compares local calendar dates, so a trigger at 23:59 allows another at
                        // 00:01 the next day.
                        return lastTrigger.Date != now.Date;

                    case TriggerMode.Interval:
                        if (interval == null)
                            throw new ArgumentNullException(nameof(interval));
                        // With a 2-hour interval and a last trigger at 10:00, a call at 11:59
                        // returns false and a call at 12:00 returns true.
                        return (now - lastTrigger) >= interval.Value;

                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// 获取指定key距离上次触发时的天数
        /// 如果从未触发过或key不存在,返回 0
        /// </summary>
        /// <param name="key">触发记录的唯一标识键</param>
        /// <returns>距离上次触发的天数,如果从未触发返回 0</returns>
        public int GetDaysSinceLastTrigger(string key)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(key) ||
                    !_cache.TryGetValue(key, out var record) ||
                    record == null)
                {
                    return DefaultElapsedDays;  // 从未触发过或key不存在
                }

                // Counts calendar days, not 24-hour spans, so a trigger yesterday at 23:00 gives 1
                // this morning. A date in the future is clamped to 0.
                var daysSinceLastTrigger = (DateTime.Today - record.LastTriggerTime.Date).Days;
                return Math.Max(0, daysSinceLastTrigger); // 确保不返回负数
            }
        }

        public void MarkTriggered(string key)
        {
            lock (_lock)
            {
                // Assigning by index also adds keys seen for the first time, and the file is
                // written while the lock is held.
                _cache[key] = new FrequencyRecord { LastTriggerTime = DateTime.Now };
                Save();
            }
        }

        /// <summary>
        /// 重置指定 key 的记录（下次可再次触发）
        /// </summary>
        public void Reset(string key)
        {
            lock (_lock)
            {
                // The file is rewritten only when a record was actually removed.
                if (_cache.Remove(key))
                    Save();
            }
        }

        /// <summary>
        /// 清除所有记录
        /// </summary>
        public void ResetAll()
        {
            lock (_lock)
            {
                _cache.Clear();
                Save();
            }
        }

        /// <summary>
        /// 获取指定 key 的最近触发时间
        /// </summary>
        /// <param name="key">触发记录的唯一标识键</param>
        /// <param name="lastTriggerTime">输出参数，记录最近一次触发时间，如果不存在则为 default(DateTime)</param>
        /// <returns>true 表示存在记录，false 表示不存在</returns>
        public bool TryGetLastTriggerTime(string key, out DateTime lastTriggerTime)
        {
            lock (_lock)
            {
                // Blank keys and null records both report false with a default time.
                if (!string.IsNullOrWhiteSpace(key) &&
                    _cache.TryGetValue(key, out var record) &&
                    record != null)
                {
                    lastTriggerTime = record.LastTriggerTime;
                    return true;
                }

                lastTriggerTime = default;
                return false;
            }
        }
    }
}
