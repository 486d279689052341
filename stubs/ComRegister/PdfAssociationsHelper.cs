// Stand-in for the outside library ComRegister, which no registry serves: registers the running
// program as the opener of .pdf files in the registry's Classes key (the current user's, or the
// machine's when asked for all users), and takes that registration away again.
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace ComRegister
{
    public static class PdfAssociationsHelper
    {
        private const string Extension = ".pdf";
        private const string ProgId = "PDFConverter.pdf";

        /// <summary>
        /// Makes .pdf files open with this program. allUsers writes the machine's Classes key
        /// (needs administrator rights), otherwise the current user's.
        /// </summary>
        public static void Regist(bool allUsers)
        {
            string exePath = Process.GetCurrentProcess().MainModule.FileName;
            using (RegistryKey classes = OpenClasses(allUsers))
            {
                using (RegistryKey progId = classes.CreateSubKey(ProgId))
                {
                    progId.SetValue(string.Empty, "PDF Document");
                    using (RegistryKey icon = progId.CreateSubKey("DefaultIcon"))
                        icon.SetValue(string.Empty, $"\"{exePath}\",0");
                    using (RegistryKey command = progId.CreateSubKey(@"shell\open\command"))
                        command.SetValue(string.Empty, $"\"{exePath}\" \"%1\"");
                }
                using (RegistryKey ext = classes.CreateSubKey(Extension))
                {
                    ext.SetValue(string.Empty, ProgId);
                    using (RegistryKey openWith = ext.CreateSubKey("OpenWithProgids"))
                        openWith.SetValue(ProgId, new byte[0], RegistryValueKind.None);
                }
            }
        }

        /// <summary>
        /// Takes away what Regist wrote for the current user; .pdf goes back to no default when
        /// this program was it.
        /// </summary>
        public static void Unregist()
        {
            using (RegistryKey classes = OpenClasses(false))
            {
                using (RegistryKey ext = classes.OpenSubKey(Extension, true))
                {
                    if (ext != null)
                    {
                        if (string.Equals(ext.GetValue(string.Empty) as string, ProgId, StringComparison.OrdinalIgnoreCase))
                            ext.DeleteValue(string.Empty, false);
                        using (RegistryKey openWith = ext.OpenSubKey("OpenWithProgids", true))
                            openWith?.DeleteValue(ProgId, false);
                    }
                }
                classes.DeleteSubKeyTree(ProgId, false);
            }
        }

        private static RegistryKey OpenClasses(bool allUsers)
        {
            RegistryKey root = allUsers ? Registry.LocalMachine : Registry.CurrentUser;
            return root.CreateSubKey(@"Software\Classes");
        }
    }
}
