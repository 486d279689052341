using System.Drawing;
using System.IO;
using PdfiumViewer;
using Xunit;

namespace PDFConverter.Tests
{
    // The PdfiumViewer stand-in, used as the page-to-image and conversion code uses it.
    public class PdfiumViewerTests
    {
        [Fact]
        public void RendersPagesAtTheirSizeScaledToTheDpi()
        {
            using (var document = PdfDocument.Load(TestPdf.Write(TestPdf.TempPath(".pdf"))))
            {
                Assert.Equal(2, document.PageCount);
                Assert.Equal(new SizeF(300, 400), document.PageSizes[1]);

                // 144 dpi doubles the 612 x 792 points; the black square (100..200 points from the bottom left) is at
                // pixel (300, 1584 - 300) and the page is white elsewhere.
                using (var image = (Bitmap)document.Render(0, 144, 144, PdfRenderFlags.CorrectFromDpi | PdfRenderFlags.Annotations | PdfRenderFlags.ForPrinting))
                {
                    Assert.Equal(new Size(1224, 1584), image.Size);
                    Assert.Equal(Color.Black.ToArgb(), image.GetPixel(300, 1284).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), image.GetPixel(40, 40).ToArgb());
                }
            }

            string broken = TestPdf.TempPath(".pdf");
            File.WriteAllText(broken, "%PDF-1.4 broken");
            Assert.Throws<PdfException>(() => PdfDocument.Load(broken));
        }
    }
}
