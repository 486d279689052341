using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace PDFConverter.Helper
{
    /// <summary>
    /// Reads and writes a settings object as a UTF-8 JSON file.
    /// </summary>
    public static class JsonConfigHelp
    {
        /// <summary>
        /// Fills config from the file. A missing, empty or unreadable file leaves config as it was.
        /// </summary>
        public static bool LoadConfig<T>(ref T config, string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                var value = JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8));
                if (value == null)
                {
                    return false;
                }
                config = value;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes config to the file, creating its folder; false when it can't be written.
        /// </summary>
        public static bool SaveConfig<T>(T config, string path)
        {
            try
            {
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(path, JsonConvert.SerializeObject(config, Formatting.Indented), Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
