using System.Drawing;

namespace PDFConverter.Controls.Print
{
    /// <summary>
    /// One document page to draw into its cell of a printed sheet. DrawRectangle is in hundredths of
    /// an inch; Rotation asks for the page turned a quarter so it fits the cell's orientation.
    /// </summary>
    public class XPrintDrawPageArgs
    {
        public XPrintDrawPageArgs(Graphics graphics, int pageNo, RectangleF drawRectangle, bool rotation, bool isPreview)
        {
            Graphics = graphics;
            PageNo = pageNo;
            DrawRectangle = drawRectangle;
            Rotation = rotation;
            IsPreview = isPreview;
        }

        public Graphics Graphics { get; }

        /// <summary>1-based page number in the document.</summary>
        public int PageNo { get; }

        public RectangleF DrawRectangle { get; }

        public bool Rotation { get; }

        public bool IsPreview { get; }
    }
}
