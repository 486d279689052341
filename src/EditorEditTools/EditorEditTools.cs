/*
 * Three editor tools for PDF pages. SelectEditTool passes mouse input to a TextAndImageEditTool it
 * is given, but drops press and release while that tool is set to add text areas or images, so it
 * only selects text. EraserEditTool deletes the annotation hit by a click. ImageEditTool asks for
 * an image file on release and places it on the page.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;
using PDFConverter.Pdf.Wpf.EditTools;

namespace PDFConverter.EditorEditTools
{
    /// <summary>Selects page text through the text tool it is given, without adding text areas or images.</summary>
    public class SelectEditTool : IEditTool
    {
        private readonly TextAndImageEditTool _textTool;

        /// <summary>
        /// The text tool is shared: setting PdfEditor here sets it on that tool.
        /// </summary>
        public SelectEditTool(TextAndImageEditTool textTool)
        {
            _textTool = textTool;
        }

        public PdfEditor PdfEditor
        {
            get => _textTool.PdfEditor;
            set => _textTool.PdfEditor = value;
        }

        public void OnMouseDown(int pageIndex, FS_POINTF point)
        {
            // Move is still forwarded, but press and release are dropped in add mode, so this tool
            // never opens a text area or a file dialog.
            if (!_textTool.CanAddNewTextArea && !_textTool.CanAddNewImage)
            {
                _textTool.OnMouseDown(pageIndex, point);
            }
        }

        public void OnMouseMove(int pageIndex, FS_POINTF point) => _textTool.OnMouseMove(pageIndex, point);

        public void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            if (!_textTool.CanAddNewTextArea && !_textTool.CanAddNewImage)
            {
                _textTool.OnMouseUp(pageIndex, point);
            }
        }

        public void Reset() => _textTool.Reset();
    }

    /// <summary>Removes the topmost annotation under the click.</summary>
    public class EraserEditTool : EditToolBase
    {
        public override void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            var page = PdfEditor?.Document?.Pages[pageIndex];
            if (page == null)
            {
                return;
            }
            var annots = page.Annots;
            // Walks from the last annotation backward, so the one added last wins; at most one is
            // removed per click.
            for (int i = annots.Count - 1; i >= 0; i--)
            {
                var rect = annots[i].Rect;
                // Min and Max accept a rectangle whose corners are stored in either order.
                if (point.x >= Math.Min(rect.left, rect.right) && point.x <= Math.Max(rect.left, rect.right)
                    && point.y >= Math.Min(rect.top, rect.bottom) && point.y <= Math.Max(rect.top, rect.bottom))
                {
                    annots.RemoveAt(i);
                    PdfEditor.InvalidatePage(pageIndex);
                    return;
                }
            }
        }
    }

    /// <summary>Asks for an image file on a click and places it on the page there, at its size (96 pixels an inch).</summary>
    public class ImageEditTool : EditToolBase
    {
        public override void OnMouseUp(int pageIndex, FS_POINTF point)
        {
            var page = PdfEditor?.Document?.Pages[pageIndex];
            var dialog = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff" };
            // With no page, the short-circuit skips showing the dialog.
            if (page == null || dialog.ShowDialog() != true)
            {
                return;
            }
            using var bitmap = new System.Drawing.Bitmap(dialog.FileName);
            // Pixels at 96 an inch become points at 72 an inch: a 192x96 pixel image becomes
            // 144x54 points.
            float width = bitmap.Width * 72f / 96;
            float height = bitmap.Height * 72f / 96;
            // PDF y grows upward, so the click is the top-left corner and the bottom is y minus
            // height.
            page.AddImage(bitmap, new FS_RECTF(point.x, point.y, point.x + width, point.y - height));
            PdfEditor.InvalidatePage(pageIndex);
        }
    }
}
