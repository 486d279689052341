// Stand-in for the PdfiumViewer library (not served by any registry): its PInvoke to PDFium. The native library is
// the one that src/PDFConverter.csproj places beside the program (bblanchon.PDFium.*).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
    internal static class NativeMethods
    {
        private const string Lib = "pdfium";
        private const CallingConvention Conv = CallingConvention.StdCall;
        private static readonly object InitLock = new object();
        private static bool _initialized;

        /// <summary>PDFium is not thread-safe: every call holds this lock.</summary>
        public static readonly object SyncRoot = new object();

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// Loads PDFium once: on Windows the x86/x64/arm64 pdfium.dll beside the assembly for the process's
        /// architecture, elsewhere libpdfium.so, which Mono finds beside the assembly.
        /// </summary>
        public static void EnsureInitialized()
        {
            lock (InitLock)
            {
                if (_initialized)
                {
                    return;
                }
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    string arch = RuntimeInformation.ProcessArchitecture == Architecture.X86 ? "x86"
                        : RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "arm64" : "x64";
                    string path = Path.Combine(Path.GetDirectoryName(typeof(NativeMethods).Assembly.Location), arch, "pdfium.dll");
                    if (File.Exists(path))
                    {
                        LoadLibrary(path);
                    }
                }
                lock (SyncRoot)
                {
                    FPDF_InitLibrary();
                }
                _initialized = true;
            }
        }

        [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_InitLibrary();
        [DllImport(Lib, CallingConvention = Conv)] public static extern uint FPDF_GetLastError();
        [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDF_LoadMemDocument64(IntPtr data, UIntPtr size, [MarshalAs(UnmanagedType.LPStr)] string password);
        [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_GetPageCount(IntPtr document);
        [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_GetPageSizeByIndex(IntPtr document, int pageIndex, out double width, out double height);
        [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);
        [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_ClosePage(IntPtr page);
        [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
        [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);
        [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, UIntPtr color);
        [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFBitmap_Destroy(IntPtr bitmap);
    }
}
