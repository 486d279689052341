/*
 * Which pages a print job covers: all, the current one, or a range.
 */
namespace PDFConverter.Enums
{
    /// <summary>
    /// 打印范围
    /// </summary>
    public enum PrintPagesType
    {
        Print_All,
        Print_Current,
        Print_Range,
    }
}
