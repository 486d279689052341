/*
 * Immutable outcome of converting one source file: its path, zero or more output paths, a final
 * state and an error message. Instances come only from the static factories, which fix the state;
 * the constructor normalizes nulls so readers never see a null string or list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PDFConverter.Models.OtherView.Execution;

public sealed class OtherConversionFileResult
{
    /// <summary>
    /// Private, so every instance goes through a factory and gets a state matching its arguments.
    /// </summary>
    private OtherConversionFileResult(string sourcePath,IEnumerable<string> outputPaths,OtherConversionExecutionState state,string errorMessage)
    {
        SourcePath = sourcePath ?? string.Empty;
        // Null or blank paths are dropped and a null sequence gives an empty array; e.g.
        // CreateFailed(src, null, msg) yields no output paths.
        OutputPaths = outputPaths?.Where(path => !string.IsNullOrWhiteSpace(path)).ToArray() ?? Array.Empty<string>();
        State = state;
        ErrorMessage = errorMessage ?? string.Empty;
    }

    public string SourcePath { get; }

    /// <summary>
    /// First kept output path, or an empty string when none remain after filtering.
    /// </summary>
    public string OutputPath => OutputPaths.FirstOrDefault() ?? string.Empty;

    public IReadOnlyList<string> OutputPaths { get; }

    public OtherConversionExecutionState State { get; }

    public string ErrorMessage { get; }

    public static OtherConversionFileResult CreateSucceeded(string sourcePath,string outputPath)
        => new(sourcePath,new[] { outputPath },OtherConversionExecutionState.Succeeded,string.Empty);

    public static OtherConversionFileResult CreateSucceeded(string sourcePath,IEnumerable<string> outputPaths)
        => new(sourcePath,outputPaths,OtherConversionExecutionState.Succeeded,string.Empty);

    public static OtherConversionFileResult CreateFailed(string sourcePath,string outputPath,string errorMessage)
        => new(sourcePath,new[] { outputPath },OtherConversionExecutionState.Failed,errorMessage);

    public static OtherConversionFileResult CreateCanceled(string sourcePath,string outputPath)
        => new(sourcePath,new[] { outputPath },OtherConversionExecutionState.Canceled,string.Empty);
}
