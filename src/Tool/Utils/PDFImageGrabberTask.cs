using PdfiumViewer;

namespace PDFConverter.Tool.Utils
{
    /// <summary>Where a PDFImageGrabberTask stands in the grabber's queue.</summary>
    public enum TaskStatus
    {
        Waiting,
        Running,
        Finished,
    }

    /// <summary>
    /// One request of PDFImageGrabber: render one page of a document, as a thumbnail or full size,
    /// and hand the image to GrabHandler.
    /// </summary>
    public class PDFImageGrabberTask
    {
        /// <summary>Receives the task's ID and the rendered page.</summary>
        public delegate void GrabCallback(string taskId, System.Drawing.Image image);

        public PDFImageGrabberTask(string taskId, PdfDocument document, int pageIndex, bool isThumbnail, bool isAutomaticSzie)
        {
            TaskId = taskId;
            PdfDocument = document;
            PdfPageIndex = pageIndex;
            IsThumbnailTask = isThumbnail;
            IsAutomaticSzie = isAutomaticSzie;
        }

        public string TaskId { get; }

        public PdfDocument PdfDocument { get; }

        public int PdfPageIndex { get; }

        public bool IsThumbnailTask { get; }

        /// <summary>Render at the page's own size (96 DPI) instead of the sharper full-size resolution.</summary>
        public bool IsAutomaticSzie { get; }

        public bool IsCancelled { get; set; }

        public TaskStatus TaskStatus { get; set; } = TaskStatus.Waiting;

        public GrabCallback GrabHandler { get; set; }
    }
}
