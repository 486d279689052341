namespace PDFConverter.Views.ToolView
{
    /// <summary>
    /// Icon of a CommonMessageBoxWindow.
    /// </summary>
    public enum CommonMessageBoxIcon
    {
        Prompt,
        Warning,
        Error,
    }
}
