namespace PDFConverter.Pdf.Wpf.PdfEdit
{
    /// <summary>What a press on a page does in the editor; the view model picks the edit tool from it.</summary>
    public enum PdfEditMode
    {
        None,
        Selection,
        Text,
        TextBlock,
        Image,
        Highlight,
        Line,
        Arrow,
        Rectangle,
        Circle,
        Pen,
        Note,
        Eraser,
    }

    /// <summary>Text areas written into pages.</summary>
    public static class PdfTextAreaV4
    {
        /// <summary>The font size, in points, of a new text area.</summary>
        public static float DefaultFontSize { get; set; } = 12;
    }
}
