/*
 * Pairs a duplex value with resource text looked up by the enum's name.
 */
using PDFConverter.Helper;

namespace PDFConverter.Controls.Print
{
    public class DuplexItem
    {
        public System.Drawing.Printing.Duplex Value { get; set; }

        public string Text => ResourceHelper.LoadString($"Enum_Duplex_{Value}");
    }
}
