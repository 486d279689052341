using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;
using PDFConverter.Services.OtherView.Conversion.TextOutline;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Executes PDF to vector PDF conversion through the parallel other-conversion pipeline.
/// </summary>
public sealed class PdfToVectorPdfConversionExecutor
    : OtherConversionExecutorBase<PdfToVectorPdfBindingModel, OtherConversionNoSettings>
{
    private const int CompletedProgress = 100;

    private readonly IPdfTextOutlineConversionService _conversionService;

    private PdfToVectorPdfConversionExecutor()
        : base(OtherConversionOutputPathResolver.Instance)
    {
        _conversionService = PdfTextOutlineConversionService.Instance;
    }

    /// <summary>
    /// Gets the singleton executor.
    /// </summary>
    public static PdfToVectorPdfConversionExecutor Instance { get; } = new();

    /// <inheritdoc />
    protected override OtherConversionNoSettings CreateSettingsSnapshot(PdfToVectorPdfBindingModel bindingModel)
    {
        return OtherConversionNoSettings.Instance;
    }

    /// <inheritdoc />
    protected override Task<OtherConversionFileResult> ConvertFileAsync(
        OtherConversionFileRequest request,
        OtherConversionNoSettings settings,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        // Passing the token to Task.Run means a token already canceled leaves the task canceled
        // without running the conversion, so nothing is created to clean up.
        return Task.Run(() => ConvertFile(request, progress, cancellationToken), cancellationToken);
    }

    private OtherConversionFileResult ConvertFile(
        OtherConversionFileRequest request,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        // Stays false until the converter returns and cancellation is rechecked, so any exception
        // or cancellation before that point deletes the partial output.
        var isCompleted = false;
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            _conversionService.Convert(request.SourcePath, request.OutputPath, progress, cancellationToken);
            // A cancellation that arrives while the converter is finishing still discards the
            // output instead of reporting success.
            cancellationToken.ThrowIfCancellationRequested();
            isCompleted = true;
            // The converter's own reports may stop short of 100, so completion is reported here
            // and only after the file is kept.
            progress.Report(CompletedProgress);
            return OtherConversionFileResult.CreateSucceeded(request.SourcePath, request.OutputPath);
        }
        finally
        {
            if (!isCompleted)
            {
                DeleteIncompleteOutput(request.OutputPath);
            }
        }
    }

    /// <summary>
    /// Deletes an incomplete output file after a failed or canceled conversion.
    /// </summary>
    /// <param name="outputPath">The output path to remove.</param>
    private static void DeleteIncompleteOutput(string outputPath)
    {
        try
        {
            // Missing output is normal when the failure happened before the converter created the
            // file.
            if (File.Exists(outputPath))
            {
                File.Delete(outputPath);
            }
        }
        catch (UnauthorizedAccessException)
        {
            // Cleanup is best effort and has no safe recovery path.
        }
        catch (IOException)
        {
            // Cleanup is best effort and has no safe recovery path.
        }
    }
}
