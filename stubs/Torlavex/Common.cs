// Stands in for the maker's framework (Torlavex): its common helpers (logging, file access check).
using System;
using System.Diagnostics;
using System.IO;

namespace Torlavex.Common.TorlavexDev
{
    /// <summary>The framework's logger: writes to the trace listeners.</summary>
    public class Logger
    {
        protected Logger()
        {
        }

        public static void Error(Exception ex, string source) => Trace.WriteLine($"[Error] {source}: {ex}");

        public static void Fatal(string message, string source) => Trace.WriteLine($"[Fatal] {source}: {message}");
    }
}

namespace Torlavex.AppBase
{
    /// <summary>The framework's developer tools; TorlavexDev.Logger is the framework's logger.</summary>
    public static class TorlavexDev
    {
        public class Logger : Torlavex.Common.TorlavexDev.Logger
        {
            Logger()
            {
            }
        }
    }
}

namespace Torlavex.Common
{
    public static class ACLHelper
    {
        /// <summary>True when the file (or, when it does not exist, its folder) can be written.</summary>
        public static bool FileCanWrite(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite)) { }
                    return true;
                }
                var probe = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Guid.NewGuid().ToString("N") + ".tmp");
                using (File.Create(probe)) { }
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
