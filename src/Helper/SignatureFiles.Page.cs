using System;
using System.Drawing;
using System.IO;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;

namespace PDFConverter.Helper
{
    public partial class SignatureFiles
    {
        /// <summary>
        /// Places the signature image in the middle of the page at its drawn size (96 dpi), shrunk
        /// to half the page width when wider, and redraws the page. A missing file or page does nothing.
        /// </summary>
        public void AddImageToPage(PdfEditor editor, int pageIndex, string path)
        {
            var document = editor?.Document;
            if (document == null || pageIndex < 0 || pageIndex >= document.Pages.Count || !File.Exists(path))
            {
                return;
            }
            var page = document.Pages[pageIndex];
            using (var image = new Bitmap(path))
            {
                float width = image.Width * 72f / 96f;
                float height = image.Height * 72f / 96f;
                float scale = Math.Min(1f, page.Width / 2 / width);
                width *= scale;
                height *= scale;
                float left = (page.Width - width) / 2;
                float bottom = (page.Height - height) / 2;
                page.AddImage(image, new FS_RECTF(left, bottom + height, left + width, bottom));
            }
            editor.InvalidatePage(pageIndex);
        }
    }
}
