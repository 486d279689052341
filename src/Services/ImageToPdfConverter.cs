/*
 * Wraps one image file into a single-page PDF whose page size in points equals the image's size in
 * pixels. ImageSharp decodes the image, which is then re-encoded to a temporary PNG. PDFsharp
 * loads that PNG and draws it to fill the page, and the temporary file is removed whether drawing
 * succeeds or not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Models;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace PDFConverter.Services
{
    public class ImageToPdfConverter : IPdfConverter
    {
        public string[] SupportedInputExtensions => new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tiff" };
        public string OutputExtension => ".pdf";
        public ConversionType ConversionType => ConversionType.ImageToPdf;

        public async Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null,
            CancellationToken cancellationToken = default)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using var document = new PdfDocument();
                    
                    using var image = Image.Load<Rgba32>(task.SourcePath);
                    var page = document.AddPage();
                    // One pixel becomes one point, so a 1200 by 800 image gives a 1200 by 800
                    // point page.
                    page.Width = XUnit.FromPoint(image.Width);
                    page.Height = XUnit.FromPoint(image.Height);

                    using var gfx = XGraphics.FromPdfPage(page);
                    
                    // Re-encoding to PNG means PDFsharp only ever reads PNG, whatever format the
                    // source was.
                    var tempPath = Path.GetTempFileName() + ".png";
                    try
                    {
                        image.SaveAsPng(tempPath);
                        using var xImage = XImage.FromFile(tempPath);
                        gfx.DrawImage(xImage, 0, 0, page.Width.Point, page.Height.Point);
                    }
                    finally
                    {
                        if (File.Exists(tempPath))
                            File.Delete(tempPath);
                    }
                    
                    // Progress goes straight to 100 because there is only one step; it is reported
                    // before Save, so a failure to save still comes after a 100 report.
                    progress?.Report(100);
                    document.Save(task.OutputPath);
                    return true;
                }
                catch (OperationCanceledException)
                {
                    // A cancellation rethrows after removing any file at the output path; other
                    // errors become the task's message and a false result.
                    if (File.Exists(task.OutputPath)) File.Delete(task.OutputPath);
                    throw;
                }
                catch (Exception ex)
                {
                    task.ErrorMessage = ex.Message;
                    return false;
                }
            }, cancellationToken);
        }
    }
}
