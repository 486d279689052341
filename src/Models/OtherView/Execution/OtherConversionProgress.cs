/*
 * Immutable progress report for a conversion run; the constructor bounds its numbers and turns
 * null strings into empty ones.
 */
using System;

namespace PDFConverter.Models.OtherView.Execution;

public sealed class OtherConversionProgress
{
    private const int MinimumPercentage = 0;
    private const int MaximumPercentage = 100;
    private const int MinimumCount = 0;

    public OtherConversionProgress(string sourcePath,int percentage,int completedCount,int totalCount,OtherConversionExecutionState state,string message)
    {
        SourcePath = sourcePath ?? string.Empty;
        // Clamped into 0 to 100, e.g. 130 becomes 100 and -5 becomes 0.
        Percentage = ClampPercentage(percentage);
        // Negative counts become 0; nothing here checks that CompletedCount is at most TotalCount.
        CompletedCount = Math.Max(MinimumCount,completedCount);
        TotalCount = Math.Max(MinimumCount,totalCount);
        State = state;
        Message = message ?? string.Empty;
    }

    public string SourcePath { get; }

    public int Percentage { get; }

    public int CompletedCount { get; }

    public int TotalCount { get; }

    public OtherConversionExecutionState State { get; }

    public string Message { get; }

    private static int ClampPercentage(int percentage)
        => Math.Max(MinimumPercentage,Math.Min(MaximumPercentage,percentage));
}
