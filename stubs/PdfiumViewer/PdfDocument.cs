// Stand-in for the PdfiumViewer library (not served by any registry): a PDF opened by PDFium, its page sizes, page
// rendering to System.Drawing images and printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private IntPtr _document;
        private IntPtr _data;

        private PdfDocument(byte[] bytes)
        {
            NativeMethods.EnsureInitialized();
            _data = Marshal.AllocHGlobal(Math.Max(bytes.Length, 1));
            Marshal.Copy(bytes, 0, _data, bytes.Length);
            lock (NativeMethods.SyncRoot)
            {
                _document = NativeMethods.FPDF_LoadMemDocument64(_data, (UIntPtr)(ulong)bytes.Length, null);
                if (_document == IntPtr.Zero)
                {
                    uint error = NativeMethods.FPDF_GetLastError();
                    Marshal.FreeHGlobal(_data);
                    _data = IntPtr.Zero;
                    throw new PdfException(error, error == 4 ? "The document is protected by a password." : "The file could not be opened as a PDF (PDFium error " + error + ").");
                }
                PageCount = NativeMethods.FPDF_GetPageCount(_document);
                var sizes = new List<SizeF>();
                for (int i = 0; i < PageCount; i++)
                {
                    NativeMethods.FPDF_GetPageSizeByIndex(_document, i, out double width, out double height);
                    sizes.Add(new SizeF((float)width, (float)height));
                }
                PageSizes = sizes.AsReadOnly();
            }
        }

        public static PdfDocument Load(string path) => new PdfDocument(File.ReadAllBytes(path));

        /// <summary>Reads the stream from its start; the stream stays the caller's.</summary>
        public static PdfDocument Load(Stream stream)
        {
            if (stream is MemoryStream memory)
            {
                return new PdfDocument(memory.ToArray());
            }
            using (var copy = new MemoryStream())
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                stream.CopyTo(copy);
                return new PdfDocument(copy.ToArray());
            }
        }

        public int PageCount { get; }

        /// <summary>Each page's size in points (1/72 inch), after its rotation.</summary>
        public IList<SizeF> PageSizes { get; }

        /// <summary>Renders a page at its size in points scaled to the DPI (with <see cref="PdfRenderFlags.CorrectFromDpi"/>).</summary>
        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            SizeF size = PageSizes[page];
            return Render(page, (int)size.Width, (int)size.Height, dpiX, dpiY, flags);
        }

        /// <summary>
        /// Renders a page on white into a width by height bitmap whose resolution is dpiX by dpiY. With
        /// <see cref="PdfRenderFlags.CorrectFromDpi"/> width and height are points and become width * dpiX / 72 pixels.
        /// </summary>
        public Image Render(int page, int width, int height, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            if (flags.HasFlag(PdfRenderFlags.CorrectFromDpi))
            {
                width = (int)Math.Round(width * dpiX / 72);
                height = (int)Math.Round(height * dpiY / 72);
            }
            width = Math.Max(width, 1);
            height = Math.Max(height, 1);
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            bitmap.SetResolution(dpiX, dpiY);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                lock (NativeMethods.SyncRoot)
                {
                    if (_document == IntPtr.Zero)
                    {
                        throw new ObjectDisposedException(nameof(PdfDocument));
                    }
                    IntPtr pdfPage = NativeMethods.FPDF_LoadPage(_document, page);
                    if (pdfPage == IntPtr.Zero)
                    {
                        throw new PdfException(NativeMethods.FPDF_GetLastError(), "Page " + page + " could not be loaded.");
                    }
                    // PDFium draws straight into the GDI+ pixels: its BGRA layout (format 4) is GDI+'s 32bppArgb.
                    IntPtr pdfBitmap = NativeMethods.FPDFBitmap_CreateEx(width, height, 4, data.Scan0, data.Stride);
                    NativeMethods.FPDFBitmap_FillRect(pdfBitmap, 0, 0, width, height, (UIntPtr)0xFFFFFFFFu);
                    NativeMethods.FPDF_RenderPageBitmap(pdfBitmap, pdfPage, 0, 0, width, height, 0, (int)flags & 0xFFFF);
                    NativeMethods.FPDFBitmap_Destroy(pdfBitmap);
                    NativeMethods.FPDF_ClosePage(pdfPage);
                }
            }
            catch
            {
                bitmap.UnlockBits(data);
                bitmap.Dispose();
                throw;
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        /// <summary>
        /// A print job of the document: each page, rendered at the printer's resolution, fills the printed page as far as
        /// its proportions allow. The printer settings' page range is honoured.
        /// </summary>
        public PrintDocument CreatePrintDocument() => new PdfPrintDocument(this);

        public void Dispose()
        {
            lock (NativeMethods.SyncRoot)
            {
                if (_document != IntPtr.Zero)
                {
                    NativeMethods.FPDF_CloseDocument(_document);
                    _document = IntPtr.Zero;
                }
                if (_data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_data);
                    _data = IntPtr.Zero;
                }
            }
        }

        private class PdfPrintDocument : PrintDocument
        {
            private readonly PdfDocument _document;
            private int _page;
            private int _lastPage;

            public PdfPrintDocument(PdfDocument document)
            {
                _document = document;
            }

            protected override void OnBeginPrint(PrintEventArgs e)
            {
                _page = 0;
                _lastPage = _document.PageCount - 1;
                if (PrinterSettings.PrintRange == PrintRange.SomePages)
                {
                    _page = Math.Max(0, PrinterSettings.FromPage - 1);
                    _lastPage = Math.Min(_lastPage, PrinterSettings.ToPage - 1);
                }
                base.OnBeginPrint(e);
            }

            protected override void OnPrintPage(PrintPageEventArgs e)
            {
                base.OnPrintPage(e);
                if (_page <= _lastPage)
                {
                    // Page bounds are in hundredths of an inch.
                    SizeF size = _document.PageSizes[_page];
                    float scale = Math.Min(e.PageBounds.Width / (size.Width * 100 / 72), e.PageBounds.Height / (size.Height * 100 / 72));
                    float width = size.Width * 100 / 72 * scale;
                    float height = size.Height * 100 / 72 * scale;
                    using (Image image = _document.Render(_page, (int)(width * e.Graphics.DpiX / 100), (int)(height * e.Graphics.DpiY / 100), e.Graphics.DpiX, e.Graphics.DpiY, PdfRenderFlags.Annotations | PdfRenderFlags.ForPrinting))
                    {
                        e.Graphics.DrawImage(image, new RectangleF((e.PageBounds.Width - width) / 2, (e.PageBounds.Height - height) / 2, width, height));
                    }
                }
                _page++;
                e.HasMorePages = _page <= _lastPage;
            }
        }
    }
}
