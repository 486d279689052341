/*
 * Renders each PDF page to a PNG with Docnet, and ImageSharp flattens any transparency onto a
 * white background. A single-page PDF is written to the task's OutputPath. A multi-page PDF
 * instead writes one file per page, named from the output path with a "_pageN" suffix, and nothing
 * is written at OutputPath itself. Progress is reported after each page is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Docnet.Core;
using Docnet.Core.Models;
using PDFConverter.Models;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace PDFConverter.Services
{
    public class PdfToImageConverter : IPdfConverter
    {
        public string[] SupportedInputExtensions => new[] { ".pdf" };
        public string OutputExtension => ".png";
        public ConversionType ConversionType => ConversionType.PdfToImage;

        public async Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null,
            CancellationToken cancellationToken = default)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using var library = DocLib.Instance;
                    // The actual bitmap size is read back from each page reader, so later code
                    // does not assume these numbers.
                    using var reader = library.GetDocReader(task.SourcePath, new PageDimensions(1080, 1920));

                    var pageCount = reader.GetPageCount();
                    var outputDir = Path.GetDirectoryName(task.OutputPath) ?? "";
                    var baseName = Path.GetFileNameWithoutExtension(task.OutputPath);

                    for (int i = 0; i < pageCount; i++)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        using var pageReader = reader.GetPageReader(i);
                        var rawBytes = pageReader.GetImage();
                        var width = pageReader.GetPageWidth();
                        var height = pageReader.GetPageHeight();

                        // Docnet returns raw BGRA bytes, which are wrapped as a Bgra32 image and
                        // drawn over an opaque white canvas, so transparent areas come out white.
                        using var image = Image.LoadPixelData<Bgra32>(rawBytes, width, height);
                        using var rgbaImage = new Image<Rgba32>(width, height, SixLabors.ImageSharp.Color.White);
                        rgbaImage.Mutate(ctx => ctx.DrawImage(image, 1f));

                        // For example, an output of out/report.png for a three-page PDF gives
                        // out/report_page1.png through out/report_page3.png.
                        var outputPath = pageCount > 1 
                            ? Path.Combine(outputDir, $"{baseName}_page{i + 1}.png")
                            : task.OutputPath;

                        rgbaImage.SaveAsPng(outputPath);
                        progress?.Report((int)((double)(i + 1) / pageCount * 100));
                    }

                    return true;
                }
                catch (OperationCanceledException)
                {
                    // A cancellation is rethrown as is; PNGs already written for earlier pages
                    // stay on disk.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure becomes the task's message and a false result; pages saved
                    // before the failure remain.
                    task.ErrorMessage = ex.Message;
                    return false;
                }
            }, cancellationToken);
        }
    }
}
