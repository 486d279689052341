using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace PDFConverter.Helper
{
    /// <summary>OFD documents: a ZIP package whose entry point is OFD.xml at its root (GB/T 33190).</summary>
    public static class OFDHelp
    {
        /// <summary>True when the file is an OFD package: a ZIP holding OFD.xml at its root.</summary>
        public static bool IsOFD(FileInfo fileInfo)
        {
            try
            {
                if (fileInfo == null || !fileInfo.Exists)
                {
                    return false;
                }
                using (var archive = ZipFile.OpenRead(fileInfo.FullName))
                {
                    return archive.Entries.Any(e => string.Equals(e.FullName, "OFD.xml", StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
