using System.IO;

namespace PDFConverter.Helper
{
    /// <summary>
    /// The program's working folders under the temp folder (%TEMP%\PDFConverter\...), where
    /// PDFPasswordHelp.DecryptFolder also lies and which the exit path clears.
    /// </summary>
    public static class PathUtils
    {
        public static string RootFolder => Path.Combine(Path.GetTempPath(), "PDFConverter");

        /// <summary>The folder's full path; it is created when missing.</summary>
        public static string CreateFileDirectoryIfNeed(string folderName)
        {
            var path = Path.Combine(RootFolder, folderName);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The full path of fileName in the working folder folderName (created when missing).</summary>
        public static string CreatUserRoleFilePath(string fileName, string folderName)
        {
            return Path.Combine(CreateFileDirectoryIfNeed(folderName), fileName);
        }
    }
}
