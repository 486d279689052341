using iTextSharp.text.pdf;
using PDFConverter.Helper;
using PDFConverter.Models;
using System;
using System.IO;

namespace PDFConverter.LimitToast
{
    /// <summary>
    /// 限制提示帮助: the watermark part (the prompts live with the view models they open).
    /// </summary>
    public static partial class LimitToastHelp
    {
        /// <summary>
        /// 添加水印: writes sourcePath with the watermark on every page to a new file
        /// "&lt;name&gt;.pdf" (numbered when taken) in savePath and returns its path. The text (or the
        /// image when ImagePath is set) is drawn over the page centre, turned by RotateAngle, at
        /// the model's opacity; a null model gives the default watermark.
        /// </summary>
        public static string PDFAddWaterText(PDFWaterToolModel model, string sourcePath, string savePath)
        {
            model = model ?? new PDFWaterToolModel();
            string outPath = FileNameCheckHelper.GetNewPathForDupes(Path.Combine(savePath, Path.GetFileNameWithoutExtension(sourcePath) + ".pdf"));
            var reader = new PdfReader(sourcePath);
            try
            {
                using (var stream = new FileStream(outPath, FileMode.Create))
                {
                    var stamper = new PdfStamper(reader, stream);
                    var state = new PdfGState { FillOpacity = model.Opacity, StrokeOpacity = model.Opacity };
                    iTextSharp.text.Image image = string.IsNullOrEmpty(model.ImagePath) ? null : iTextSharp.text.Image.GetInstance(model.ImagePath);
                    BaseFont font = image == null ? BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED) : null;
                    for (int page = 1; page <= reader.NumberOfPages; page++)
                    {
                        var size = reader.GetPageSizeWithRotation(page);
                        float x = (size.Left + size.Right) / 2, y = (size.Top + size.Bottom) / 2;
                        PdfContentByte content = stamper.GetOverContent(page);
                        content.SaveState();
                        content.SetGState(state);
                        if (image != null)
                        {
                            double radians = model.RotateAngle * Math.PI / 180;
                            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
                            float w = image.Width, h = image.Height;
                            content.AddImage(image, w * cos, w * sin, -h * sin, h * cos,
                                x - (w * cos - h * sin) / 2, y - (w * sin + h * cos) / 2);
                        }
                        else
                        {
                            content.BeginText();
                            content.SetFontAndSize(font, model.FontSize);
                            content.SetColorFill(iTextSharp.text.BaseColor.Gray);
                            content.ShowTextAligned(PdfContentByte.ALIGN_CENTER, model.WaterText ?? string.Empty, x, y, model.RotateAngle);
                            content.EndText();
                        }
                        content.RestoreState();
                    }
                    stamper.Close();
                }
            }
            catch
            {
                try { File.Delete(outPath); } catch { }
                throw;
            }
            finally
            {
                reader.Close();
            }
            return outPath;
        }
    }
}
