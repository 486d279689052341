namespace PDFConverter.Tool
{
    /// <summary>
    /// Process-wide flags set while a PDF is being opened for preview.
    /// </summary>
    public class CommonBase
    {
        public static CommonBase Instance { get; } = new CommonBase();

        /// <summary>
        /// Set while the preview reports that a PDF failed to open.
        /// </summary>
        public bool IsPdfOpenError { get; set; }

        /// <summary>
        /// The same flag for the newer open path.
        /// </summary>
        public bool IsPdfOpenError_New { get; set; }
    }

    /// <summary>
    /// The name the preview pages use for <see cref="CommonBase"/> (aliased as CV).
    /// </summary>
    public class Common : CommonBase
    {
    }
}
