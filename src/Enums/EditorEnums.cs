namespace PDFConverter.Enums
{
    /// <summary>
    /// Line style of a text-markup annotation.
    /// </summary>
    public enum Lines
    {
        Underline,
        Strikeout,
        Squiggly
    }

    /// <summary>
    /// Font buttons of the editor's text bar.
    /// </summary>
    public enum FontSettingEnum
    {
        Bold,
        Italic,
        Underline,
        IncreaseFontSize,
        ReduceFontSize
    }

    /// <summary>
    /// Which panel the editor's left side bar shows.
    /// </summary>
    public enum LeftSideBarType
    {
        None,
        FindAndReplace
    }
}
