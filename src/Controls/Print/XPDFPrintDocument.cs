/*
 * Adapts a loaded PDF to the shared print document base, answering page size, image and
 * orientation queries and drawing each page. Pages are fetched by one-based page number and
 * disposed right after use. Preview drawing rasterizes the page into a bitmap, rotating it and
 * greying it when colour is off, while real printing hides annotations and renders straight onto
 * the printer graphics.
 */
using PDFConverter.Extension;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Extensions;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Threading;

namespace PDFConverter.Controls.Print
{
    public class XPDFPrintDocument : XPrintDocument
    {
        private PdfDocument _pdfDoc;

        public override int MaxDocumentPageNo => _pdfDoc.Pages.Count;
 
        /// <summary>
        /// Page numbering info is computed in the constructor, so the document must be assigned
        /// before that call.
        /// </summary>
        public XPDFPrintDocument(PdfDocument pdfDoc)
        {
            this._pdfDoc = pdfDoc;
            CalcPrintNoInfo();
        }
 
        /// <summary>
        /// Subtracts one because the base uses one-based page numbers and the page collection is
        /// zero-based.
        /// </summary>
        protected override System.Drawing.SizeF GetActualPageSize(int pageNo)
        {
            using(var page = _pdfDoc.Pages[pageNo - 1])
            {
                return new SizeF(page.Width, page.Height);
            }

        }

        public override bool IsImagePage(int pageNo)
        {
            using(var page = _pdfDoc.Pages[pageNo - 1])
            {
                return page.IsImagePage();
            }
        }

        /// <summary>
        /// Every page is disposed after its sides are compared, and All stops at the first portrait
        /// or square page.
        /// </summary>
        public override bool AllHorizontalPage()
        {
            return _pdfDoc.Pages.All(page =>
            {
                try
                {
                    return page.Width > page.Height;
                }
                finally
                {
                    page.Dispose();
                }
            });
        }

        protected override void DrawPage(XPrintDrawPageArgs e)
        {
            base.DrawPage(e);
            if (e.IsPreview)
            {
                using (var page = _pdfDoc.Pages[e.PageNo - 1])
                {
                    // The preview bitmap has the draw rectangle's size in pixels, and the render
                    // offsets come from the printable area.
                    using (var bitmap = new PdfBitmap((int)e.DrawRectangle.Width, (int)e.DrawRectangle.Height, Pdf.Enums.BitmapFormats.BGRA))
                    {
                        int left = (int)DefaultPageSettings.PrintableArea.X;
                        int top = (int)DefaultPageSettings.PrintableArea.Y;
                        page.Render(bitmap, left, top, (int)e.DrawRectangle.Width, (int)e.DrawRectangle.Height, Pdf.Enums.PageRotate.Normal, Pdf.Enums.RenderFlags.LCD | Pdf.Enums.RenderFlags.Printing);

                        // Rotate270 turns the content for a rotated layout, matching the 270
                        // degree rotation used in the print branch.
                        if (e.Rotation)
                        {
                            bitmap.Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        }
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;


                        if (DefaultPageSettings.Color)
                        {
                            e.Graphics.DrawImage(bitmap.Image, e.DrawRectangle);
                        }
                        else
                        {
                            PrintBlack(e, bitmap);
                        }
                    }
                }
            }
            else
            {
                using (var page = _pdfDoc.Pages[e.PageNo - 1])
                {
                    if (page.Annots != null)
                    {
                        foreach (var item in page.Annots)
                        {                       
                            // Marks each annotation hidden so that only the page content is
                            // printed.
                            item.Flags |= Pdf.Enums.AnnotationFlags.Hidden;
                        }
                    }

                    // The draw rectangle is in hundredths of an inch; multiplying by DPI / 100
                    // gives device pixels, e.g. X 50 at 600 DPI gives 300.
                    page.Render(e.Graphics, (int)(e.DrawRectangle.X * e.Graphics.DpiX / 100d), (int)(e.DrawRectangle.Y * e.Graphics.DpiY / 100d), (int)(e.DrawRectangle.Width * e.Graphics.DpiX / 100d), (int)(e.DrawRectangle.Height * e.Graphics.DpiY / 100d), e.Rotation ? Pdf.Enums.PageRotate.Clockwise270Degrees : Pdf.Enums.PageRotate.Normal, Pdf.Enums.RenderFlags.LCD | Pdf.Enums.RenderFlags.Printing);
                }
            }
        }


        /// <summary>
        /// Draws the bitmap through a colour matrix whose first three rows give each output channel
        /// the same weighted sum 0.299 R + 0.587 G + 0.114 B, producing grey while alpha passes
        /// through.
        /// </summary>
        static void PrintBlack(XPrintDrawPageArgs e, PdfBitmap bitmap)
        {
            ImageAttributes imgAttribute = new ImageAttributes();
            //转为灰度级图片  

            imgAttribute.SetColorMatrix(new ColorMatrix(new float[][] {
          new float[]{ 0.299f, 0.299f, 0.299f, 0, 0}
,        new float[]{ 0.587f, 0.587f, 0.587f, 0, 0}
,        new float[]{0.114f, 0.114f, 0.114f, 0, 0}
,        new float[]{0, 0, 0, 1, 0, 0}
,        new float[]{0, 0, 0, 0, 1, 0}
,        new float[]{0, 0, 0, 0, 0, 1}
          }));



            Image img = bitmap.Image;

            float resultWidth = e.DrawRectangle.Width;
            float resultHeight = e.DrawRectangle.Height;
           
            Rectangle rectangle = e.DrawRectangle.ToRectangle();


            // The source region is the top-left area of the image with the draw rectangle's size
            // in pixels, scaled into the destination rectangle.
            e.Graphics.DrawImage(img, rectangle, 0, 0, resultWidth, resultHeight, GraphicsUnit.Pixel, imgAttribute);
        }

    }
}
