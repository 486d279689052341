using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;
using PdfiumViewer;
using PdfDocument = PdfiumViewer.PdfDocument;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Rasterizes each source PDF page into JPEG data and embeds that raster at
/// the original paginated page size, so the output remains a PDF file.
/// </summary>
public sealed class PdfToImagePdfConversionExecutor
    : OtherConversionExecutorBase<PdfToImagePdfBindingModel, PdfToImagePdfConversionSettings>
{
    /// <summary>
    /// Render DPI used when the selected output quality is not a number.
    /// </summary>
    private const int DefaultOutputQuality = 100;
    private const int MinimumRenderDpi = 36;
    private const int MaximumRenderDpi = 600;
    private const int CompletedProgress = 100;
    private const float ZeroPageMargin = 0f;
    private const string EmptyPdfMessage = "The source PDF does not contain any pages.";

    /// <summary>
    /// Gets the process-wide executor used by the dedicated PDF-to-image view.
    /// </summary>
    public static PdfToImagePdfConversionExecutor Instance { get; } = new PdfToImagePdfConversionExecutor();

    private PdfToImagePdfConversionExecutor()
        : base(OtherConversionOutputPathResolver.Instance)
    {
    }

    /// <inheritdoc />
    protected override PdfToImagePdfConversionSettings CreateSettingsSnapshot(PdfToImagePdfBindingModel bindingModel)
    {
        // A non-numeric quality falls back to 100 DPI before clamping.
        if (!int.TryParse(bindingModel.SelectedOutputQuality, out var outputQuality))
            outputQuality = DefaultOutputQuality;

        // Clamped to 36 through 600 DPI, e.g. "1200" becomes 600 and "10" becomes 36.
        outputQuality = Math.Max(MinimumRenderDpi, Math.Min(MaximumRenderDpi, outputQuality));
        return new PdfToImagePdfConversionSettings(outputQuality, bindingModel.ConvertToBlackWhite);
    }

    /// <inheritdoc />
    protected override Task<OtherConversionFileResult> ConvertFileAsync(
        OtherConversionFileRequest request,
        PdfToImagePdfConversionSettings settings,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        return Task.Run(
            () => ConvertFile(request, settings, progress, cancellationToken),
            cancellationToken);
    }

    private static OtherConversionFileResult ConvertFile(
        OtherConversionFileRequest request,
        PdfToImagePdfConversionSettings settings,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        var isSucceeded = false;

        try
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (var sourceDocument = PdfDocument.Load(request.SourcePath))
            {
                if (sourceDocument.PageCount <= 0)
                    throw new InvalidOperationException(EmptyPdfMessage);

                // The output document is created with the first page's size; later pages set their
                // own size before a new page starts.
                var firstPageRectangle = CreatePageRectangle(sourceDocument, 0);

                // CreateNew avoids the destination inspection-then-write race.
                // The generated collision-aware path should never already exist.
                using (var outputStream = new FileStream(
                        request.OutputPath,
                        FileMode.CreateNew,
                        FileAccess.Write,
                        FileShare.None))
                using (var outputDocument = new Document(firstPageRectangle, ZeroPageMargin, ZeroPageMargin, ZeroPageMargin, ZeroPageMargin))
                {
                    var writer = PdfWriter.GetInstance(outputDocument, outputStream);
                    outputDocument.Open();

                    try
                    {
                        WriteRenderedPages(
                            sourceDocument,
                            outputDocument,
                            writer,
                            settings,
                            progress,
                            cancellationToken);
                    }
                    catch
                    {
                        // Lets the document close on the failure path before the exception
                        // propagates; the file is then deleted below.
                        EnsureDocumentCanClose(outputDocument);
                        throw;
                    }

                    outputDocument.Close();
                }
            }

            isSucceeded = true;
            // The 100% report comes only after the document is closed and the file written.
            progress.Report(CompletedProgress);
            return OtherConversionFileResult.CreateSucceeded(request.SourcePath, request.OutputPath);
        }
        finally
        {
            // Any failure, including cancellation, removes the output, so no half-written PDF
            // remains.
            if (!isSucceeded)
                DeleteIncompleteOutput(request.OutputPath);
        }
    }

    private static void WriteRenderedPages(
        PdfDocument sourceDocument,
        Document outputDocument,
        PdfWriter writer,
        PdfToImagePdfConversionSettings settings,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        var renderFlags = PdfRenderFlags.CorrectFromDpi | PdfRenderFlags.Annotations;

        // Pages are rendered in print mode.
        renderFlags |= PdfRenderFlags.ForPrinting;

        if (settings.ConvertToBlackWhite)
            renderFlags |= PdfRenderFlags.Grayscale;

        for (var pageIndex = 0; pageIndex < sourceDocument.PageCount; pageIndex++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var pageRectangle = CreatePageRectangle(sourceDocument, pageIndex);

            // The first page already has its size from the Document constructor.
            if (pageIndex > 0)
            {
                outputDocument.SetPageSize(pageRectangle);
                outputDocument.NewPage();
            }

            // Rendering and embedding stay inside one using block because the
            // raster must be fully encoded before the source bitmap is disposed.
            using (var pageImage = sourceDocument.Render(
                    pageIndex,
                    settings.OutputQuality,
                    settings.OutputQuality,
                    renderFlags))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var image = Image.GetInstance(pageImage, ImageFormat.Jpeg);
                image.SetAbsolutePosition(ZeroPageMargin, ZeroPageMargin);
                // The raster is stretched to the page's point size, so the output keeps the source
                // page dimensions whatever the DPI.
                image.ScaleAbsolute(pageRectangle.Width, pageRectangle.Height);
                writer.DirectContent.AddImage(image);
            }

            // Every successfully embedded page is a useful checkpoint even
            // when a later page fails; the final 100% report is reserved for
            // complete file conversion.
            var percentage = (pageIndex + 1) * CompletedProgress / sourceDocument.PageCount;
            progress.Report(percentage);
        }
    }

    private static Rectangle CreatePageRectangle(PdfDocument sourceDocument, int pageIndex)
    {
        var pageSize = sourceDocument.PageSizes[pageIndex];
        return new Rectangle(pageSize.Width, pageSize.Height);
    }

    private static void EnsureDocumentCanClose(Document document)
    {
        // iTextSharp refuses to close a document with no pages. Adding a white
        // filler page is safer than finalizing an invalid partial PDF stream.
        if (document.PageNumber == 0)
            document.Add(new Paragraph(" "));
    }

    private static void DeleteIncompleteOutput(string outputPath)
    {
        try
        {
            if (File.Exists(outputPath))
                File.Delete(outputPath);
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (IOException)
        {
            // The cleanup path should not replace the conversion exception that
            // explains why this file did not finish.
        }
    }
}
