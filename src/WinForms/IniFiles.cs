using System;
using System.IO;

namespace PDFConverter
{
    /// <summary>
    /// Reads an .ini file ("[Section]" headers, "Name=Value" lines, ';' comments). A relative
    /// file name is taken from the current directory.
    /// </summary>
    public class IniFiles
    {
        public string FileName;

        public IniFiles(string fileName)
        {
            FileName = new FileInfo(fileName).FullName;
        }

        /// <summary>
        /// The value of Ident in Section, or Default when the file, the section or the name is missing.
        /// </summary>
        public string ReadString(string Section, string Ident, string Default)
        {
            if (!File.Exists(FileName))
            {
                return Default;
            }
            string section = null;
            foreach (string raw in File.ReadAllLines(FileName))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0 && string.Equals(section, Section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, equals).Trim(), Ident, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            return Default;
        }
    }
}
