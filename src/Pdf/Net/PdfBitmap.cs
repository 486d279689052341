/*
 * Wraps a PDFium bitmap that pages render into, and lets the same pixel buffer be read as a GDI+
 * Bitmap without copying. The constructor creates the native bitmap under the shared lock and
 * keeps its buffer pointer and stride. Image wraps that buffer lazily. Dispose releases the
 * wrapper before destroying the native bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net.Exceptions;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// A PDFium bitmap (FPDFBitmap_CreateEx) and, over the same pixels, a System.Drawing <see cref="Image"/>.
/// </summary>
public class PdfBitmap : IDisposable
{
    private Bitmap _image;

    public PdfBitmap(int width, int height, BitmapFormats format)
    {
        // PDFium must be started before the first native call, so initialisation comes before
        // taking the lock.
        PdfCommon.Initialize();
        lock (PdfCommon.SyncRoot)
        {
            // A zero buffer and stride of 0 let PDFium allocate the pixels itself and choose the
            // stride, read back below.
            Handle = Pdfium.FPDFBitmap_CreateEx(width, height, (int)format, IntPtr.Zero, 0);
            if (Handle == IntPtr.Zero)
            {
                throw new PdfiumException(0, "A " + width + " x " + height + " bitmap could not be created.");
            }
            Scan0 = Pdfium.FPDFBitmap_GetBuffer(Handle);
            Stride = Pdfium.FPDFBitmap_GetStride(Handle);
        }
        Width = width;
        Height = height;
        Format = format;
    }

    internal IntPtr Handle { get; private set; }

    public int Width { get; }

    public int Height { get; }

    internal int Stride { get; }

    internal IntPtr Scan0 { get; }

    internal BitmapFormats Format { get; }

    /// <summary>The pixels as a GDI+ bitmap (no copy); valid until the PdfBitmap is disposed.</summary>
    public Bitmap Image
    {
        get
        {
            if (_image == null)
            {
                // Any other format, such as grey, falls to 8-bit indexed.
                PixelFormat pixelFormat = Format switch
                {
                    BitmapFormats.BGRA => PixelFormat.Format32bppArgb,
                    BitmapFormats.BGRx => PixelFormat.Format32bppRgb,
                    BitmapFormats.BGR => PixelFormat.Format24bppRgb,
                    _ => PixelFormat.Format8bppIndexed,
                };
                _image = new Bitmap(Width, Height, Stride, pixelFormat, Scan0);
                // An indexed bitmap needs a grey ramp, so that pixel value 128 shows as the colour
                // (128, 128, 128).
                if (pixelFormat == PixelFormat.Format8bppIndexed)
                {
                    ColorPalette palette = _image.Palette;
                    for (int i = 0; i < 256; i++)
                    {
                        palette.Entries[i] = Color.FromArgb(i, i, i);
                    }
                    _image.Palette = palette;
                }
            }
            return _image;
        }
    }

    public void FillRect(int left, int top, int width, int height, FS_COLOR color)
    {
        lock (PdfCommon.SyncRoot)
        {
            Pdfium.FPDFBitmap_FillRect(Handle, left, top, width, height, (UIntPtr)color.ToArgb());
        }
    }

    public void Dispose()
    {
        // The wrapper reads the native buffer, so it goes before FPDFBitmap_Destroy frees that
        // buffer.
        _image?.Dispose();
        _image = null;
        // Handle is zeroed afterwards, so a second Dispose does nothing.
        if (Handle != IntPtr.Zero)
        {
            lock (PdfCommon.SyncRoot)
            {
                Pdfium.FPDFBitmap_Destroy(Handle);
            }
            Handle = IntPtr.Zero;
        }
    }
}
