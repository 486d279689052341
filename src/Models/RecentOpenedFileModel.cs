using System;

namespace PDFConverter.Models
{
    /// <summary>
    /// One record of the editor's recent-files list (saved as JSON), or the "open file" tile when
    /// IsOpenFileItem is set.
    /// </summary>
    public class RecentOpenedFileModel
    {
        /// <summary>
        /// Caption shown under the cover: the file name without extension.
        /// </summary>
        public string Describe { get; set; }

        /// <summary>
        /// Path or pack URI of the cover image.
        /// </summary>
        public string DocumentCover { get; set; }

        public string FullPath { get; set; }

        public DateTime OpenTime { get; set; }

        public bool IsOpenFileItem { get; set; }
    }
}
