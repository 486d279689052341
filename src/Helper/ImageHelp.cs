/*
 * Converts between images and PDF files on worker threads. Images to PDF: each image is loaded
 * through ImageSharp, rotated and re-encoded as PNG, then written by iTextSharp as one page, sized
 * and centred by the chosen size and margins. PDF to images: Docnet renders the pages, and
 * ImageSharp flattens them onto white before saving. Sheet sizes and page selection come from
 * PDFMergeHelp.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Enums;
using PDFConverter.Helper.PDFHelp;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 图片处理: images to PDF.
    /// </summary>
    public static partial class ImageHelp
    {
        /// <summary>
        /// 图片转PDF: one page per image in dictionary order, each image turned clockwise by its
        /// angle. With PDFSizeEnum.Original each page is the image's own size (a pixel to a point)
        /// plus the margins and the direction is ignored; otherwise the image is scaled to fit the
        /// sheet inside the margins and centred. Item1 is success, Item2 the failure reason.
        /// </summary>
        public static Task<(bool, string)> PictureToPDF(Dictionary<string, int> images, string outputPath, PDFDirectionEnum direction, PDFSizeEnum size, PDFMarginsEnum margins)
        {
            return Task.Run(() =>
            {
                try
                {
                    // A null or empty dictionary returns before the output stream is created, so
                    // no file is made.
                    if (images == null || images.Count == 0)
                    {
                        return (false, "没有图片");
                    }
                    float margin = Margin(margins);
                    using (var stream = new FileStream(outputPath, FileMode.Create))
                    {
                        // The A4 size is replaced by SetPageSize before Open, so each page takes
                        // the sheet computed in the loop.
                        var document = new Document(PageSize.A4, margin, margin, margin, margin);
                        PdfWriter.GetInstance(document, stream);
                        // A page size set before Open or NewPage applies to the page that starts
                        // there, so the first image opens the document and each later image starts
                        // a new page after its size is set.
                        bool opened = false;
                        foreach (var item in images)
                        {
                            Image image = LoadImage(item.Key, item.Value);
                            // With Original and Normal margins, an 800x600 image gives an
                            // 872x672-point sheet.
                            Rectangle sheet = size == PDFSizeEnum.Original
                                ? new Rectangle(image.Width + 2 * margin, image.Height + 2 * margin)
                                : PDFMergeHelp.PageSize(size, direction);
                            document.SetPageSize(sheet);
                            if (!opened)
                            {
                                document.Open();
                                opened = true;
                            }
                            else
                            {
                                document.NewPage();
                            }
                            float boxWidth = sheet.Width - 2 * margin, boxHeight = sheet.Height - 2 * margin;
                            // The scale is capped at 1, so images are only shrunk, never enlarged:
                            // a 2000x1000 image in a 523x770 box gets min(0.2615, 0.77) = 0.2615.
                            float scale = Math.Min(1f, Math.Min(boxWidth / image.Width, boxHeight / image.Height));
                            image.ScaleAbsolute(image.Width * scale, image.Height * scale);
                            // Positions count from the bottom-left corner in points; splitting the
                            // spare room evenly centres the image, e.g. a 523x261.5 image in a
                            // 523x770 box sits at y = 36 + 254.25.
                            image.SetAbsolutePosition(margin + (boxWidth - image.ScaledWidth) / 2, margin + (boxHeight - image.ScaledHeight) / 2);
                            document.Add(image);
                        }
                        // Closing writes the end of the PDF while the file stream is still open;
                        // the using block then releases the file.
                        document.Close();
                    }
                    return (true, string.Empty);
                }
                catch (Exception ex)
                {
                    // By the time this runs the stream is already disposed, so the partly written
                    // file can be removed; an error from the delete is ignored and the first
                    // message is returned.
                    try { File.Delete(outputPath); } catch { }
                    return (false, ex.Message);
                }
            });
        }

        /// <summary>
        /// PDF转图片: renders the listed pages (1-based; all when the list is empty) through PDFium
        /// at twice the page size on white into saveDir as "&lt;name&gt;_&lt;page&gt;.&lt;ext&gt;" (jpg, bmp,
        /// else png) and returns how many were written.
        /// </summary>
        public static Task<int> PDFToImages(string pdfPath, string saveDir, string fileName, IList<int> pages, string extension, string password = null)
        {
            return Task.Run(() =>
            {
                // A null extension means png; a leading dot is trimmed and case folded, so ".JPG"
                // becomes "jpg".
                string ext = (extension ?? "png").TrimStart('.').ToLowerInvariant();
                Directory.CreateDirectory(saveDir);
                int count = 0;
                // PageDimensions(2.0) renders each page at twice its own size.
                using (var reader = Docnet.Core.DocLib.Instance.GetDocReader(pdfPath, password, new Docnet.Core.Models.PageDimensions(2.0)))
                {
                    // Page numbers are 1-based: page - 1 gives Docnet's index, while the 1-based
                    // number goes into the file name.
                    foreach (int page in PDFMergeHelp.SelectedPages(pages, reader.GetPageCount()))
                    {
                        using (var pageReader = reader.GetPageReader(page - 1))
                        using (var rendered = SixLabors.ImageSharp.Image.LoadPixelData<Bgra32>(pageReader.GetImage(), pageReader.GetPageWidth(), pageReader.GetPageHeight()))
                        using (var image = new SixLabors.ImageSharp.Image<Rgb24>(rendered.Width, rendered.Height, SixLabors.ImageSharp.Color.White))
                        {
                            // The rendered BGRA pixels can be transparent; drawing them over a
                            // white RGB image removes the alpha channel before saving.
                            image.Mutate(x => x.DrawImage(rendered, 1f));
                            string path = Path.Combine(saveDir, $"{fileName}_{page}.{ext}");
                            switch (ext)
                            {
                                case "jpg":
                                // "jpeg" is saved as JPEG too, and the file keeps the ".jpeg"
                                // name.
                                case "jpeg":
                                    image.SaveAsJpeg(path);
                                    break;
                                case "bmp":
                                    image.SaveAsBmp(path);
                                    break;
                                default:
                                    image.SaveAsPng(path);
                                    break;
                            }
                        }
                        // The count grows once per saved page, so it equals the number of files
                        // written.
                        count++;
                    }
                }
                return count;
            });
        }

        /// <summary>
        /// Reads an image of any format ImageSharp knows, turned clockwise by the angle, as PNG.
        /// </summary>
        private static Image LoadImage(string path, int angle)
        {
            using (var source = SixLabors.ImageSharp.Image.Load(path))
            using (var png = new MemoryStream())
            {
                // Brings any angle into 0 to 359, so -90 becomes 270 and 450 becomes 90.
                angle = ((angle % 360) + 360) % 360;
                if (angle != 0)
                {
                    source.Mutate(x => x.Rotate(angle));
                }
                // Clearing the EXIF profile keeps its data, orientation tag included, out of the
                // PNG, so only the given angle turns the image.
                source.Metadata.ExifProfile = null;
                source.Save(png, new SixLabors.ImageSharp.Formats.Png.PngEncoder());
                // Re-encoding as PNG means iTextSharp always reads one format, whatever the source
                // format was.
                return Image.GetInstance(png.ToArray());
            }
        }

        /// <summary>
        /// Margins are in points (72 per inch): 18 is a quarter inch, 36 half an inch, 72 one inch;
        /// None and any other value give 0.
        /// </summary>
        private static float Margin(PDFMarginsEnum margins)
        {
            switch (margins)
            {
                case PDFMarginsEnum.Small: return 18f;
                case PDFMarginsEnum.Normal: return 36f;
                case PDFMarginsEnum.Large: return 72f;
                default: return 0f;
            }
        }
    }
}
