namespace PDFConverter.Enums
{
    /// <summary>
    /// 页面尺寸; Original keeps each page's (or image's) own size.
    /// </summary>
    public enum PDFSizeEnum
    {
        Original,
        A4,
        A3,
        A5,
        B5,
        Letter,
    }

    /// <summary>页面方向</summary>
    public enum PDFDirectionEnum
    {
        Portrait,
        Landscape,
    }

    /// <summary>页边距</summary>
    public enum PDFMarginsEnum
    {
        None,
        Small,
        Normal,
        Large,
    }
}
