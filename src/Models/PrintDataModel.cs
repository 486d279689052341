namespace PDFConverter.Models
{
    /// <summary>
    /// A printer in the print page's printer list; IsSeleItem marks the default printer.
    /// </summary>
    public class PrintDataModel
    {
        public string Name { get; set; }

        public bool IsSeleItem { get; set; }
    }
}
