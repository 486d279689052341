using Newtonsoft.Json;
using System;
using System.IO;

namespace PDFConverter.Helper
{
    /// <summary>Settings kept as JSON files.</summary>
    public static class JsonConfigHelp
    {
        /// <summary>Reads path into config; a missing or unreadable file leaves config as it is.</summary>
        public static void LoadConfig<T>(ref T config, string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return;
                }
                var loaded = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                if (loaded != null)
                {
                    config = loaded;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex, nameof(JsonConfigHelp));
            }
        }

        /// <summary>Writes config to path, creating its folder.</summary>
        public static void SaveConfig<T>(T config, string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
