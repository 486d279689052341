/*
 * Lifecycle states a conversion task moves through.
 */
namespace PDFConverter.Models
{
    public enum ConversionStatus
    {
        Pending,
        Converting,
        Completed,
        Failed
    }
}
