namespace PDFConverter.Enums
{
    /// <summary>
    /// Run state of a task in a converter page's list.
    /// </summary>
    public enum ExecuteState
    {
        None,
        Prepared,
        Waiting,
        Executing,
        Succeed,
        Failed,
    }

    /// <summary>
    /// Load state of a task's source file.
    /// </summary>
    public enum LoadState
    {
        None,
        Loading,
        Loaded,
        Failed,
        ReadFailure,
    }

    /// <summary>
    /// How files are being added: a click on a page tab adds only into an empty list.
    /// </summary>
    public enum AddFileBehaviorEnum
    {
        Default,
        ClickTabItem,
    }

    public enum WordFormat
    {
        DOCX,
        DOC,
    }

    public enum CADFormat
    {
        DWG,
        DXF,
    }

    public enum WaterMarkType
    {
        Normal,
        Custom,
        None,
    }

    public enum RecognitionEngineType
    {
        Auto,
        Office,
        WPS,
    }

    public enum ExcelUserPrintAreaEnum
    {
        No,
        Yes,
    }

    public enum ExcelToPdfThenCenterEnum
    {
        No,
        Yes,
    }

    public enum ExcelNotShowGridLinesEnum
    {
        Display,
        Hide,
    }
}
