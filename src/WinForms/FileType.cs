namespace PDFConverter
{
    /// <summary>
    /// File kinds that Util.GetFileTypeByName tells apart by extension.
    /// </summary>
    enum FileType
    {
        UNKNOWN,
        PDF,
        XLS,
        XLSX,
        DOC,
        DOCX,
        PPT,
        PPTX,
        JPG,
        GIF,
        BMP,
        PNG,
        TIF,
        CGM,
        EPUM,
        HTML,
        MHT,
        PCL,
        PDFA,
        SVG,
        TEX,
        TXT,
        XML,
        XPS
    }

    /// <summary>
    /// Operating systems that Util.GetOsVersion tells apart: XP gets catch-all file filters.
    /// </summary>
    enum OsVersionType
    {
        OS_UNKNOWN,
        OS_XP
    }
}
