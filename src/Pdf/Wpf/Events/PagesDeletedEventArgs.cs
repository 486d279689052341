using System;

namespace PDFConverter.Pdf.Wpf.Events
{
    /// <summary>The editor's document lost the pages at <see cref="PageIndexes"/> (indices before the deletion).</summary>
    public class PagesDeletedEventArgs : EventArgs
    {
        public PagesDeletedEventArgs(int[] pageIndexes)
        {
            PageIndexes = pageIndexes;
        }

        public int[] PageIndexes { get; }
    }
}
