using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Provides the common sequential execution contract for other-view
/// conversions. Concrete executors supply only the conversion mechanism and
/// the immutable settings for their binding model.
/// </summary>
public abstract class OtherConversionExecutorBase<TBindingModel, TSettings>
    : IOtherConversionExecutor<TBindingModel>
    where TBindingModel : OtherConversionBindingModelBase
{
    /// <summary>
    /// Progress reported when a file starts converting.
    /// </summary>
    private const int InitialProgress = 0;

    /// <summary>
    /// Progress reported when a file's row is finished, whatever its result.
    /// </summary>
    private const int CompletedProgress = 100;

    private readonly IOtherConversionOutputPathResolver _outputPathResolver;

    /// <summary>
    /// Copies the concrete binding model values before background execution
    /// starts. User edits after this method should not alter an in-flight batch.
    /// </summary>
    protected abstract TSettings CreateSettingsSnapshot(TBindingModel bindingModel);

    /// <summary>
    /// Converts one source file, invoking <paramref name="progress"/> with the
    /// current file's 0-100 percentage and honoring the cancellation token.
    /// </summary>
    protected abstract Task<OtherConversionFileResult> ConvertFileAsync(
        OtherConversionFileRequest request,
        TSettings settings,
        IProgress<int> progress,
        CancellationToken cancellationToken);

    /// <summary>
    /// Accepts an explicit output-name policy so the executor can focus on
    /// file sequencing while a caller can specialize only the destination model.
    /// </summary>
    protected OtherConversionExecutorBase(IOtherConversionOutputPathResolver outputPathResolver)
    {
        _outputPathResolver = outputPathResolver ?? throw new ArgumentNullException(nameof(outputPathResolver));
    }

    /// <inheritdoc />
    public bool CanExecute(TBindingModel bindingModel)
    {
        // Null binding model gives false rather than throwing; at least one selected file is
        // required.
        return bindingModel?.Files.Any(file => file.Selected) == true;
    }

    /// <inheritdoc />
    public async Task<OtherConversionBatchResult> ExecuteAsync(
        TBindingModel bindingModel,
        IReadOnlyList<OtherConversionFileModel> files,
        IProgress<OtherConversionProgress> progress,
        CancellationToken cancellationToken)
    {
        if (bindingModel == null)
            throw new ArgumentNullException(nameof(bindingModel));

        if (files == null)
            throw new ArgumentNullException(nameof(files));

        // The list is copied up front so later changes to the caller's collection do not affect
        // this batch, and null entries are dropped.
        var fileSnapshot = files.Where(file => file != null).ToArray();
        var settingsSnapshot = CreateSettingsSnapshot(bindingModel);
        var results = new List<OtherConversionFileResult>(fileSnapshot.Length);
        var completedCount = 0;
        var wasCanceled = false;

        foreach (var file in fileSnapshot)
        {
            // Cancellation is checked only between files here; a file already under way is stopped
            // by its own executor.
            if (cancellationToken.IsCancellationRequested)
            {
                wasCanceled = true;
                break;
            }

            OtherConversionFileRequest request;

            try
            {
                request = new OtherConversionFileRequest(
                    file.FilePath,
                    _outputPathResolver.ResolveOutputPath(bindingModel, file));
            }
            catch (Exception exception)
            {
                // A planning failure is isolated to the row that triggered it;
                // later rows may still be valid under different output settings.
                var failedResult = OtherConversionFileResult.CreateFailed(
                    file.FilePath,
                    string.Empty,
                    exception.Message);

                results.Add(failedResult);
                completedCount++;
                ReportProgress(progress, failedResult, CompletedProgress, completedCount, fileSnapshot.Length);
                continue;
            }

            ReportProgress(
                progress,
                request.SourcePath,
                InitialProgress,
                completedCount,
                fileSnapshot.Length,
                OtherConversionExecutionState.Converting,
                string.Empty);

            // Copied into a local so per-page reports from this file keep the count from before
            // it, even if they arrive after the counter moves on.
            var completedCountBeforeFile = completedCount;
            var fileProgress = new Progress<int>(percentage => ReportProgress(
                progress,
                request.SourcePath,
                percentage,
                completedCountBeforeFile,
                fileSnapshot.Length,
                OtherConversionExecutionState.Converting,
                string.Empty));

            try
            {
                var result = await ConvertFileAsync(
                    request,
                    settingsSnapshot,
                    fileProgress,
                    cancellationToken);

                results.Add(result);

                completedCount++;
                ReportProgress(progress, result, CompletedProgress, completedCount, fileSnapshot.Length);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                var canceledResult = OtherConversionFileResult.CreateCanceled(
                    request.SourcePath,
                    request.OutputPath);

                results.Add(canceledResult);

                completedCount++;
                wasCanceled = true;
                ReportProgress(progress, canceledResult, CompletedProgress, completedCount, fileSnapshot.Length);
                // A canceled file ends the batch; remaining files get no result entry.
                break;
            }
            catch (Exception exception)
            {
                var failedResult = OtherConversionFileResult.CreateFailed(
                    request.SourcePath,
                    request.OutputPath,
                    exception.Message);

                results.Add(failedResult);

                completedCount++;
                ReportProgress(progress, failedResult, CompletedProgress, completedCount, fileSnapshot.Length);
            }
        }

        return new OtherConversionBatchResult(results, wasCanceled);
    }

    private static void ReportProgress(
        IProgress<OtherConversionProgress> progress,
        OtherConversionFileResult result,
        int percentage,
        int completedCount,
        int totalCount)
    {
        ReportProgress(
            progress,
            result.SourcePath,
            percentage,
            completedCount,
            totalCount,
            result.State,
            result.ErrorMessage);
    }

    private static void ReportProgress(
        IProgress<OtherConversionProgress> progress,
        string sourcePath,
        int percentage,
        int completedCount,
        int totalCount,
        OtherConversionExecutionState state,
        string message)
    {
        // A null progress sink is allowed and simply receives nothing.
        progress?.Report(new OtherConversionProgress(
            sourcePath,
            percentage,
            completedCount,
            totalCount,
            state,
            message));
    }
}
