namespace PDFConverter.API
{
    /// <summary>
    /// HTML转PDF: the page file goes through the conversion service at ConvertURL like the other
    /// documents (type "html"); resources it links to are not sent along.
    /// </summary>
    internal class Html2PDFAPI : PDFConvertAPI
    {
        public Html2PDFAPI(PDFConvertArg arg) : base(arg)
        {
        }
    }
}
