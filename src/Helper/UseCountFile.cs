using System;
using System.IO;

namespace PDFConverter.Helper
{
    /// <summary>
    /// The free user's count of finished jobs, kept in a small text file between runs; a missing
    /// or unreadable file counts as 0.
    /// </summary>
    public class UseCountFile
    {
        public UseCountFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public int Get()
        {
            try
            {
                if (File.Exists(Path) && int.TryParse(File.ReadAllText(Path).Trim(), out int count) && count > 0)
                    return count;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return 0;
        }

        public void Set(int count)
        {
            try
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
                File.WriteAllText(Path, Math.Max(0, count).ToString());
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
