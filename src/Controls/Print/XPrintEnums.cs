namespace PDFConverter.Controls.Print
{
    /// <summary>
    /// Orientation of the printed sheet.
    /// </summary>
    public enum XPrintPaperOrientation
    {
        Vertical,
        Horizontal,
    }

    /// <summary>
    /// Which printed sheets a print job covers.
    /// </summary>
    public enum XPrintRange
    {
        AllPages,
        SomePages,
        CurrentPage,
    }

    /// <summary>
    /// Order in which the pages fill the Row x Column cells of a sheet: row by row or column by column.
    /// </summary>
    public enum XPrintPageOrder
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Normal prints one page a sheet; Invoice and Multipage put Row x Column pages on each sheet
    /// (Invoice on upright paper).
    /// </summary>
    public enum XPrintMode
    {
        Normal,
        Invoice,
        Multipage,
    }

    /// <summary>
    /// Where the watermark grid is anchored on the printed area.
    /// </summary>
    public enum XWatermarkDock
    {
        LeftTop,
        MiddleTop,
        RightTop,
        LeftCenter,
        MiddleCenter,
        RightCenter,
        LeftBottom,
        MiddleBottom,
        RightBottom,
    }

    /// <summary>
    /// Pages a watermark goes on: all of them, or those of the free-text range.
    /// </summary>
    public enum XPageRange
    {
        All,
        Custom,
    }
}
