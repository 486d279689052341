namespace PDFConverter.Tools
{
    /// <summary>
    /// One entry (a note or a reply) of a popup annotation as the popup editor lists it.
    /// </summary>
    public class PdfPopupAnnotationChildItemModel
    {
        public PdfPopupAnnotationChildItemModel(int index)
        {
            Index = index;
        }

        /// <summary>
        /// Position of the entry in the annotation's thread.
        /// </summary>
        public int Index { get; }

        public string Contents { get; set; }

        /// <summary>
        /// The author.
        /// </summary>
        public string Text { get; set; }

        public string ModificationDate { get; set; }
    }
}
