using System.IO;
using System.Linq;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 文件名检查: output names that neither clash with an existing file or folder nor hold
    /// characters a file name can't have.
    /// </summary>
    public static class FileNameCheckHelper
    {
        /// <summary>
        /// Returns the path itself when nothing exists there, otherwise the first free
        /// "name (1).ext", "name (2).ext", ... in the same folder.
        /// </summary>
        public static string GetNewPathForDupes(string path)
        {
            if (!Exists(path))
            {
                return path;
            }
            string directory = Path.GetDirectoryName(path) ?? string.Empty;
            string extension = Path.GetExtension(path);
            string name = Path.GetFileNameWithoutExtension(path);
            // A folder such as "C:\out\report.v2" keeps its whole name.
            if (Directory.Exists(path))
            {
                name = Path.GetFileName(path);
                extension = string.Empty;
            }
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(directory, $"{name} ({i}){extension}");
                if (!Exists(candidate))
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// A usable folder path for a folder named after a file: the last part loses the
        /// characters a name can't hold and the trailing dots and spaces Windows drops.
        /// </summary>
        public static string GetFolderPath(string path)
        {
            string directory = Path.GetDirectoryName(path) ?? string.Empty;
            string name = LegalName(Path.GetFileName(path)).TrimEnd('.', ' ');
            if (name.Length == 0)
            {
                name = "_";
            }
            return Path.Combine(directory, name);
        }

        /// <summary>
        /// 合法路径: replaces the characters a file name can't hold in the last part of the path.
        /// </summary>
        public static string LegalPath(this string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string directory = Path.GetDirectoryName(path) ?? string.Empty;
            return Path.Combine(directory, LegalName(Path.GetFileName(path)));
        }

        private static string LegalName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        private static bool Exists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }
}
