/*
 * Converts one OFD source into numbered PNG page images. The OFDRW converter first writes an
 * intermediate PDF into a fresh temporary directory, and Pdfium then loads that PDF and renders
 * each page at a fixed DPI. Before rendering, ConvertFile picks an output root that no page file
 * name collides with, and it records each page path before that page is saved. If any step throws
 * or is canceled, the recorded page files are deleted. The temporary directory is removed in every
 * outcome, and cleanup errors are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;
using PdfiumViewer;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Converts OFD sources into PDF and then renders each page with the
/// application's existing Pdfium renderer.
/// </summary>
public sealed class OfdToImageConversionExecutor
    : OtherConversionExecutorBase<OfdToImageBindingModel, OtherConversionNoSettings>
{
    /// <summary>
    /// A fixed DPI keeps rendered page images independent of the display density.
    /// </summary>
    private const int DefaultRenderDpi = 150;

    private const string PngExtension = ".png";
    private const string TemporaryPdfFileName = "source.pdf";
    private const int FirstPageNumber = 1;
    /// <summary>
    /// The first clashing batch moves to root "name (1)", the next to "name (2)", and so on.
    /// </summary>
    private const int FirstDuplicateIndex = 1;
    private const int CompletedProgress = 100;
    /// <summary>
    /// Root, page number and extension, e.g. root "C:\out\doc" and page 3 give "C:\out\doc_3.png".
    /// </summary>
    private const string PageFileNameFormat = "{0}_{1}{2}";
    private const string DuplicateRootNameFormat = "{0} ({1})";
    private const string TemporaryDirectoryPrefix = "PDFConverter-OFD-";
    private const string EmptyOfdMessage = "The source OFD does not contain any pages.";

    /// <summary>
    /// Gets the process-wide executor used by the dedicated view.
    /// </summary>
    public static OfdToImageConversionExecutor Instance { get; } = new OfdToImageConversionExecutor();

    /// <summary>
    /// The shared resolver supplies the request's OutputPath, but only its directory and base name
    /// are used here; the page suffix and ".png" are added per page.
    /// </summary>
    private OfdToImageConversionExecutor()
        : base(OtherConversionOutputPathResolver.Instance)
    {
    }

    /// <inheritdoc />
    protected override OtherConversionNoSettings CreateSettingsSnapshot(OfdToImageBindingModel bindingModel)
    {
        // This conversion has no user options, so one shared empty settings object serves every
        // batch.
        return OtherConversionNoSettings.Instance;
    }

    /// <inheritdoc />
    protected override Task<OtherConversionFileResult> ConvertFileAsync(
        OtherConversionFileRequest request,
        OtherConversionNoSettings settings,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        // The OFD conversion and page rendering are synchronous, so they run on the thread pool; a
        // token that is already canceled stops the task before ConvertFile starts.
        return Task.Run(() => ConvertFile(request, progress, cancellationToken), cancellationToken);
    }

    private static OtherConversionFileResult ConvertFile(
        OtherConversionFileRequest request,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        // This list is filled in render order, returned as the success outputs, and used to delete
        // partial output on failure.
        var createdOutputPaths = new List<string>();
        // This is created before the try block, so the finally block only runs once there is a
        // directory to remove.
        var temporaryDirectory = CreateTemporaryDirectory();
        var temporaryPdfPath = Path.Combine(temporaryDirectory, TemporaryPdfFileName);
        var isSucceeded = false;

        try
        {
            cancellationToken.ThrowIfCancellationRequested();

            // OFDRW exposes its converter with Java Path arguments; the
            // intermediate PDF is written into the temporary directory.
            org.ofdrw.converter.ConvertHelper.toPdf(
                java.nio.file.Paths.get(request.SourcePath),
                java.nio.file.Paths.get(temporaryPdfPath));

            // The OFDRW call itself cannot be interrupted, so cancellation is checked again right
            // after it returns.
            cancellationToken.ThrowIfCancellationRequested();

            using (var pdfDocument = PdfDocument.Load(temporaryPdfPath))
            {
                // An OFD that yields no pages becomes an exception, which the base class records
                // as a failed row.
                if (pdfDocument.PageCount <= 0)
                    throw new InvalidOperationException(EmptyOfdMessage);

                var outputRoot = ResolveUniqueOutputRoot(request.OutputPath, pdfDocument.PageCount);
                var outputDirectory = Path.GetDirectoryName(outputRoot);

                // A bare file name gives an empty directory, and then nothing is created.
                if (!string.IsNullOrWhiteSpace(outputDirectory))
                    Directory.CreateDirectory(outputDirectory);

                RenderPages(pdfDocument, outputRoot, createdOutputPaths, progress, cancellationToken);
            }

            // This flag is set only after the Pdfium document is disposed, so any failure before
            // this point triggers the page cleanup.
            isSucceeded = true;
            return OtherConversionFileResult.CreateSucceeded(request.SourcePath, createdOutputPaths);
        }
        finally
        {
            if (!isSucceeded)
                DeleteIncompleteOutputs(createdOutputPaths);

            // This runs in every outcome and also removes the intermediate PDF.
            DeleteTemporaryDirectory(temporaryDirectory);
        }
    }

    private static void RenderPages(
        PdfDocument document,
        string outputRoot,
        ICollection<string> outputPaths,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        // These are the same render flags as the image-PDF executor, without the grayscale option.
        const PdfRenderFlags renderFlags = PdfRenderFlags.CorrectFromDpi | PdfRenderFlags.Annotations | PdfRenderFlags.ForPrinting;

        for (var pageIndex = 0; pageIndex < document.PageCount; pageIndex++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var outputPath = CreatePageOutputPath(outputRoot, pageIndex + FirstPageNumber);
            // The path is recorded before the bitmap is saved, so a partly written file is still
            // deleted if saving throws.
            outputPaths.Add(outputPath);

            int percentage;

            // Rendering and saving share the same disposable bitmap.
            using (var image = document.Render(pageIndex, DefaultRenderDpi, DefaultRenderDpi, renderFlags))
            {
                cancellationToken.ThrowIfCancellationRequested();
                image.Save(outputPath, ImageFormat.Png);
            }

            // The integer division gives 33, 66 and 100 for a 3-page file, and the last page
            // always reports 100.
            percentage = (pageIndex + FirstPageNumber) * CompletedProgress / document.PageCount;
            progress.Report(percentage);
        }
    }

    private static string CreateTemporaryDirectory()
    {
        // The GUID in "N" format has 32 hex digits without hyphens, which gives each conversion
        // its own directory.
        var temporaryDirectory = Path.Combine(
            Path.GetTempPath(),
            TemporaryDirectoryPrefix + Guid.NewGuid().ToString("N"));

        Directory.CreateDirectory(temporaryDirectory);
        return temporaryDirectory;
    }

    private static string ResolveUniqueOutputRoot(string requestedOutputPath, int pageCount)
    {
        // GetDirectoryName returns null for a root path; an empty string keeps Path.Combine
        // working.
        var outputDirectory = Path.GetDirectoryName(requestedOutputPath) ?? string.Empty;
        var requestedRootName = Path.GetFileNameWithoutExtension(requestedOutputPath);
        var outputRoot = Path.Combine(outputDirectory, requestedRootName);
        var nextIndex = FirstDuplicateIndex;

        // A clash on any page moves the whole batch to a new root so that all
        // pages of one source keep a common name.
        while (HasPageOutputConflict(outputRoot, pageCount))
        {
            // For example, if "doc_2.png" exists for a 3-page source, the loop tries "doc (1)",
            // then "doc (2)", and stops at the first root where none of pages 1 to 3 exist.
            var duplicateRootName = string.Format(DuplicateRootNameFormat, requestedRootName, nextIndex);
            outputRoot = Path.Combine(outputDirectory, duplicateRootName);
            nextIndex++;
        }

        return outputRoot;
    }

    private static bool HasPageOutputConflict(string outputRoot, int pageCount)
    {
        const int firstPageNumber = 1;
        var pageIndex = firstPageNumber;

        // This checks page numbers 1 through pageCount, the same numbers that RenderPages writes.
        while (pageIndex < firstPageNumber + pageCount)
        {
            if (File.Exists(CreatePageOutputPath(outputRoot, pageIndex)))
                return true;

            pageIndex++;
        }

        return false;
    }

    private static string CreatePageOutputPath(string outputRoot, int pageNumber)
    {
        return string.Format(PageFileNameFormat, outputRoot, pageNumber, PngExtension);
    }

    private static void DeleteIncompleteOutputs(IEnumerable<string> outputPaths)
    {
        foreach (var outputPath in outputPaths)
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
                // The batch already has an error result; cleanup failure must
                // not replace the original conversion diagnostic.
            }
        }
    }

    /// <summary>
    /// The delete is recursive, so it also removes the intermediate PDF.
    /// </summary>
    private static void DeleteTemporaryDirectory(string temporaryDirectory)
    {
        try
        {
            if (Directory.Exists(temporaryDirectory))
                Directory.Delete(temporaryDirectory, true);
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (IOException)
        {
            // Leaving an empty or partially-populated temp folder is harmless
            // compared with hiding the result of the OFD conversion itself.
        }
    }
}
