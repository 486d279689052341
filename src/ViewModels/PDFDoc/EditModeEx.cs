namespace PDFConverter.ViewModels.PDFDoc
{
    /// <summary>The editor's mode chosen on its toolbar.</summary>
    public enum EditModeEx
    {
        Select,
        Hand,
        TextEdit,
        ImageEdit,
        Highlight,
        DrawEdit,
        NoteEdit,
        Eraser,
    }

    /// <summary>How text is edited in <see cref="EditModeEx.TextEdit"/>: whole paragraphs or free text blocks.</summary>
    public enum TextEditModeEx
    {
        Paragraph,
        Block,
    }
}
