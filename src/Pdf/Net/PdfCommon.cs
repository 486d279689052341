using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// Starts PDFium once for the process. PDFium is not thread-safe, so every engine call into it holds <see cref="SyncRoot"/>.
/// </summary>
public static class PdfCommon
{
    internal static readonly object SyncRoot = new object();

    internal static bool IsInitialized { get; private set; }

    /// <summary>
    /// Loads the native library and initialises PDFium; later calls do nothing. PDFium itself takes no licence key, so
    /// <paramref name="licenseKey"/> is not used. <paramref name="userFontPaths"/> are folders PDFium searches for fonts
    /// besides the system's; <paramref name="libraryFolder"/> is where the x86/x64/arm64 pdfium.dll folders are on
    /// Windows (default: beside this assembly).
    /// </summary>
    public static void Initialize(string licenseKey = null, string[] userFontPaths = null, string libraryFolder = null)
    {
        lock (SyncRoot)
        {
            if (IsInitialized)
            {
                return;
            }
            LoadNativeLibrary(libraryFolder ?? Path.GetDirectoryName(typeof(PdfCommon).Assembly.Location));

            var config = new Pdfium.FPDF_LIBRARY_CONFIG { version = 2 };
            if (userFontPaths != null && userFontPaths.Length > 0)
            {
                // PDFium keeps the array for its lifetime: it is allocated once and never freed.
                config.m_pUserFontPaths = Marshal.AllocHGlobal(IntPtr.Size * (userFontPaths.Length + 1));
                for (int i = 0; i < userFontPaths.Length; i++)
                {
                    byte[] path = Encoding.UTF8.GetBytes(userFontPaths[i] + "\0");
                    IntPtr p = Marshal.AllocHGlobal(path.Length);
                    Marshal.Copy(path, 0, p, path.Length);
                    Marshal.WriteIntPtr(config.m_pUserFontPaths, i * IntPtr.Size, p);
                }
                Marshal.WriteIntPtr(config.m_pUserFontPaths, userFontPaths.Length * IntPtr.Size, IntPtr.Zero);
            }
            Pdfium.FPDF_InitLibraryWithConfig(ref config);
            IsInitialized = true;
        }
    }

    [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr LoadLibrary(string fileName);

    /// <summary>
    /// On Windows loads folder\{x86|x64|arm64}\pdfium.dll for the process's architecture, so that the DllImport of
    /// "pdfium" finds it already loaded. Elsewhere Mono finds libpdfium.so beside the assembly by itself.
    /// </summary>
    private static void LoadNativeLibrary(string folder)
    {
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
            return;
        }
        string arch = RuntimeInformation.ProcessArchitecture switch
        {
            Architecture.X86 => "x86",
            Architecture.Arm64 => "arm64",
            _ => "x64",
        };
        string path = Path.Combine(folder, arch, "pdfium.dll");
        if (File.Exists(path))
        {
            LoadLibrary(path);
        }
    }
}
