using PDFConverter.Pdf.Net;

namespace PDFConverter.Pdf.Wpf.Models
{
    /// <summary>
    /// Font settings of text; a null member, and a <see cref="FillColor"/> left at its default (all zero), is left as it
    /// is when the settings are applied.
    /// </summary>
    public class TextSettings
    {
        public string FontName { get; set; }

        public float? FontSize { get; set; }

        public float? CharSpacing { get; set; }

        public bool? IsBold { get; set; }

        public bool? IsItalic { get; set; }

        public FS_COLOR FillColor { get; set; }
    }
}
