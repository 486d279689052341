namespace PDFConverter.Enums
{
    /// <summary>
    /// How files are being added: a click on a page tab adds only into an empty list.
    /// </summary>
    public enum AddFileBehaviorEnum
    {
        Default,
        ClickTabItem,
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
