namespace PDFConverter.Models
{
    /// <summary>
    /// 水印设置: a text watermark, or an image watermark when ImagePath is set. A new model
    /// gives the default text watermark put on free users' output.
    /// </summary>
    public class PDFWaterToolModel
    {
        /// <summary>水印文字</summary>
        public string WaterText { get; set; } = "PDFConverter";

        /// <summary>水印图片; when set, the image is used instead of the text</summary>
        public string ImagePath { get; set; }

        /// <summary>字号 (points)</summary>
        public float FontSize { get; set; } = 48f;

        /// <summary>透明度 0-1</summary>
        public float Opacity { get; set; } = 0.3f;

        /// <summary>旋转角度 (degrees, counterclockwise)</summary>
        public float RotateAngle { get; set; } = 45f;
    }
}
