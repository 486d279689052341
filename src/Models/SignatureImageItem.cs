namespace PDFConverter.Models
{
    /// <summary>
    /// A saved signature: the PNG file that holds it.
    /// </summary>
    public class SignatureImageItem
    {
        public SignatureImageItem(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
