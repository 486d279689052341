/*
 * Adds text markup annotations (highlight, underline, strikeout, squiggly) to an editor page
 * through the undo stack. Each Ex_ method goes through Markup, which drops empty input and pushes
 * an AddAnnotationTransaction. When that transaction runs, it calls AddMarkup on the page, which
 * computes the bounds and appends one quad per rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;
using PDFConverter.Pdf.Wpf.Transactions;

namespace PDFConverter.Pdf.Wpf
{
    /// <summary>Text markup on a page of the editor: one annotation over the given rectangles (page points), undoable.</summary>
    public static class PdfEx
    {
        public static void Ex_Highlight(PdfEditor editor, int pageIndex, IEnumerable<FS_RECTF> rects, FS_COLOR color) => Markup(editor, pageIndex, rects, color, AnnotationTypes.Highlight);

        public static void Ex_Underline(PdfEditor editor, int pageIndex, IEnumerable<FS_RECTF> rects, FS_COLOR color) => Markup(editor, pageIndex, rects, color, AnnotationTypes.Underline);

        public static void Ex_Strikeout(PdfEditor editor, int pageIndex, IEnumerable<FS_RECTF> rects, FS_COLOR color) => Markup(editor, pageIndex, rects, color, AnnotationTypes.Strikeout);

        public static void Ex_Squiggly(PdfEditor editor, int pageIndex, IEnumerable<FS_RECTF> rects, FS_COLOR color) => Markup(editor, pageIndex, rects, color, AnnotationTypes.Squiggly);

        private static void Markup(PdfEditor editor, int pageIndex, IEnumerable<FS_RECTF> rects, FS_COLOR color, AnnotationTypes subtype)
        {
            // The rectangles are copied now, so the deferred AddMarkup call sees this set. With
            // none, nothing is pushed and no undo step appears.
            var list = rects?.ToList();
            if (editor?.Document == null || list == null || list.Count == 0)
            {
                return;
            }
            editor.PushTransaction(new AddAnnotationTransaction(pageIndex, page => AddMarkup(page, list, color, subtype)));
        }

        /// <summary>Adds a markup annotation of <paramref name="subtype"/> covering <paramref name="rects"/>; returns its index.</summary>
        public static int AddMarkup(PdfPage page, IList<FS_RECTF> rects, FS_COLOR color, AnnotationTypes subtype)
        {
            // Each rectangle's edges are taken in either order, so flipped rectangles still count;
            // FS_RECTF gets left, top, right, bottom with top the larger y. Rectangles
            // (10,50,40,30) and (5,20,60,0) give (5,50,60,0).
            var bounds = new FS_RECTF(rects.Min(r => Math.Min(r.left, r.right)), rects.Max(r => Math.Max(r.top, r.bottom)), rects.Max(r => Math.Max(r.left, r.right)), rects.Min(r => Math.Min(r.top, r.bottom)));
            // The callback sets the attachment points on the new annotation; the index Add returns
            // is what the transaction's Undo later removes.
            return page.Annots.Add(subtype, bounds, color, annot =>
            {
                foreach (var r in rects)
                {
                    // Quad corners go top-left, top-right, bottom-left, bottom-right, taken
                    // straight from the rectangle's edges.
                    var quad = new Pdfium.FS_QUADPOINTSF { x1 = r.left, y1 = r.top, x2 = r.right, y2 = r.top, x3 = r.left, y3 = r.bottom, x4 = r.right, y4 = r.bottom };
                    Pdfium.FPDFAnnot_AppendAttachmentPoints(annot, ref quad);
                }
            });
        }
    }
}
