using PdfiumViewer;
using System.Windows.Media.Imaging;

namespace PDFConverter.Tool.Utils
{
    /// <summary>
    /// State of a page-image request in PDFImageGrabber.
    /// </summary>
    public enum TaskStatus
    {
        Waiting,
        Running,
        Finished,
    }

    /// <summary>
    /// One request of PDFImageGrabber: the image of one page of a document, a thumbnail or a full
    /// image, handed to GrabHandler when rendered.
    /// </summary>
    public class PDFImageGrabberTask
    {
        public delegate void GrabCallback(string taskId, BitmapSource image);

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

        /// <summary>0-based page index.</summary>
        public int PdfPageIndex { get; }

        public bool IsThumbnailTask { get; }

        public bool IsAutomaticSzie { get; }

        public bool IsCancelled { get; set; }

        public TaskStatus TaskStatus { get; set; } = TaskStatus.Waiting;

        public GrabCallback GrabHandler { get; set; }
    }
}
