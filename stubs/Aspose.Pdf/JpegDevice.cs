// Part of the Aspose.Pdf stand-in (see Document.cs): renders a page to a JPEG image. The page is written
// as a one-page PDF by PDFsharp, rendered by native PDFium (FPDF_* from the "pdfium" library) and
// encoded as JPEG by System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Aspose.Pdf.Devices
{
    /// <summary>
    /// Unlike Aspose.Pdf, whose JpegDevice constructors accept a resolution and a JPEG quality,
    /// this stub offers neither setting. Every image comes out at the fixed Resolution below, at
    /// System.Drawing's default JPEG quality.
    /// </summary>
    public class JpegDevice
    {
        /// <summary>Dots per inch of the image.</summary>
        private const int Resolution = 150;

        public void Process(Page page, Stream output)
        {
            Document single = new Document();
            single.Pages.Add(page);
            byte[] pdf;
            using (MemoryStream stream = new MemoryStream())
            {
                single.Save(stream);
                pdf = stream.ToArray();
            }
            Pdfium.RenderJpeg(pdf, Resolution, output);
        }
    }

    internal static class Pdfium
    {
        private const string Library = "pdfium";
        private const int FPDF_ANNOT = 0x01;
        // PDFium keeps global state and is not thread-safe; the form renders from several threads.
        private static readonly object Gate = new object();
        private static bool _initialized;

        public static void RenderJpeg(byte[] pdf, int dpi, Stream output)
        {
            lock (Gate)
            {
                if (!_initialized)
                {
                    FPDF_InitLibrary();
                    _initialized = true;
                }
                GCHandle pin = GCHandle.Alloc(pdf, GCHandleType.Pinned);
                IntPtr document = IntPtr.Zero, page = IntPtr.Zero, bitmap = IntPtr.Zero;
                try
                {
                    document = FPDF_LoadMemDocument(pin.AddrOfPinnedObject(), pdf.Length, null);
                    if (document == IntPtr.Zero)
                    {
                        throw new InvalidDataException("PDFium can not open the page (error " + FPDF_GetLastError() + ").");
                    }
                    page = FPDF_LoadPage(document, 0);
                    int width = Math.Max(1, (int)Math.Round(FPDF_GetPageWidthF(page) * dpi / 72.0));
                    int height = Math.Max(1, (int)Math.Round(FPDF_GetPageHeightF(page) * dpi / 72.0));
                    bitmap = FPDFBitmap_Create(width, height, 0);
                    FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
                    FPDF_RenderPageBitmap(bitmap, page, 0, 0, width, height, 0, FPDF_ANNOT);
                    using (Bitmap image = new Bitmap(width, height, FPDFBitmap_GetStride(bitmap), PixelFormat.Format32bppRgb, FPDFBitmap_GetBuffer(bitmap)))
                    {
                        image.SetResolution(dpi, dpi);
                        image.Save(output, ImageFormat.Jpeg);
                    }
                }
                finally
                {
                    if (bitmap != IntPtr.Zero) FPDFBitmap_Destroy(bitmap);
                    if (page != IntPtr.Zero) FPDF_ClosePage(page);
                    if (document != IntPtr.Zero) FPDF_CloseDocument(document);
                    pin.Free();
                }
            }
        }

        [DllImport(Library)] private static extern void FPDF_InitLibrary();
        [DllImport(Library)] private static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, [MarshalAs(UnmanagedType.LPStr)] string password);
        [DllImport(Library)] private static extern uint FPDF_GetLastError();
        [DllImport(Library)] private static extern void FPDF_CloseDocument(IntPtr document);
        [DllImport(Library)] private static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);
        [DllImport(Library)] private static extern void FPDF_ClosePage(IntPtr page);
        [DllImport(Library)] private static extern float FPDF_GetPageWidthF(IntPtr page);
        [DllImport(Library)] private static extern float FPDF_GetPageHeightF(IntPtr page);
        [DllImport(Library)] private static extern IntPtr FPDFBitmap_Create(int width, int height, int alpha);
        [DllImport(Library)] private static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
        [DllImport(Library)] private static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
        [DllImport(Library)] private static extern IntPtr FPDFBitmap_GetBuffer(IntPtr bitmap);
        [DllImport(Library)] private static extern int FPDFBitmap_GetStride(IntPtr bitmap);
        [DllImport(Library)] private static extern void FPDFBitmap_Destroy(IntPtr bitmap);
    }
}
