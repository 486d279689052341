/*
 * Plain data holder that pairs a PDF object ID with a tooltip, a page index, a format index, WPF
 * visuals and raw image bytes.
 */
using PdfSharp.Pdf;
using System.Collections.Generic;
using System.Windows.Media;

namespace PDFConverter.Models
{
    public class ItemModel
    {
        public PdfObjectID PdfObjectID { get; set; }
        public string ToolTip { get; set; }
        public int CurrentPageIndex { get; set; }
        public int FormatIndex { get; set; }
        public List<Visual> CurrentVisualList { get; set; }
        public byte[] ImageData { get; set; }
    }
}
