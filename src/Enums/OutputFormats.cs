/*
 * Lists the output file formats offered for PDF to image, Word and CAD conversions.
 */
namespace PDFConverter.Enums
{
    /// <summary>PDF转图片的图片格式</summary>
    public enum ImageFormat
    {
        JPG,
        PNG,
        BMP,
    }

    /// <summary>PDF转Word的文件格式</summary>
    public enum WordFormat
    {
        DOCX,
        DOC,
    }

    /// <summary>PDF转CAD的文件格式</summary>
    public enum CADFormat
    {
        DWG,
        DXF,
    }
}
