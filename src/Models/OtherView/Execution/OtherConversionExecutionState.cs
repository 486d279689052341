namespace PDFConverter.Models.OtherView.Execution;

/// <summary>
/// State of one file row and of one file result. Ready is the default of a new row.
/// </summary>
public enum OtherConversionExecutionState
{
    Ready,
    Converting,
    Succeeded,
    Failed,
    Canceled
}
