using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace PDFConverter.Controls.Print
{
    /// <summary>
    /// Layout of a printed sheet: pages per sheet (Row x Column outside Normal mode), their order and
    /// whether a page is turned to fit its cell.
    /// </summary>
    public class XPrintSettings
    {
        public XPrintMode PrintMode { get; set; } = XPrintMode.Normal;
        public int Row { get; set; } = 1;
        public int Column { get; set; } = 1;
        public XPrintPageOrder PageOrder { get; set; } = XPrintPageOrder.Horizontal;
        public bool AutoRotation { get; set; } = true;

        /// <summary>Pages on one sheet; at least 1.</summary>
        public int PagesPerSheet => PrintMode == XPrintMode.Normal ? 1 : Math.Max(1, Row) * Math.Max(1, Column);
    }

    /// <summary>
    /// Text watermark drawn over each printed sheet, repeated every text size plus HGap/VGap
    /// (hundredths of an inch) from the Dock anchor.
    /// </summary>
    public class XWatermarkSettings
    {
        public bool DrawWatermarkEnabled { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; }
        public int Angle { get; set; }
        public int VGap { get; set; }
        public int HGap { get; set; }
        public Brush Brush { get; set; }
        public XWatermarkDock Dock { get; set; } = XWatermarkDock.LeftTop;
    }

    /// <summary>
    /// Printer values read once when the settings are set, so the preview does not ask the printer again.
    /// </summary>
    public class XPrinterSettingsCache
    {
        /// <summary>Paper bounds in hundredths of an inch, orientation applied.</summary>
        public Rectangle Bounds { get; set; }
    }

    /// <summary>
    /// A print document that puts the pages of a document on printed sheets ("print numbers", 1-based):
    /// one page a sheet or Row x Column pages, with an optional text watermark. Subclasses give the
    /// page count and sizes and draw one page into its rectangle.
    /// </summary>
    public abstract class XPrintDocument : PrintDocument
    {
        private int _nextPrintNo;
        private int _lastPrintNo;

        public XPrintSettings XPrintSettings { get; } = new XPrintSettings();

        public XWatermarkSettings WatermarkSettings { get; } = new XWatermarkSettings();

        public XPrinterSettingsCache PrinterSettingsCache { get; } = new XPrinterSettingsCache();

        /// <summary>Pages in the document.</summary>
        public abstract int MaxDocumentPageNo { get; }

        public int MinPrintNo { get; private set; }

        public int MaxPrintNo { get; private set; }

        public int CurrentPrintNo { get; set; }

        /// <summary>Page size in points (1/72 inch) of the 1-based page.</summary>
        protected abstract SizeF GetActualPageSize(int pageNo);

        public virtual bool IsImagePage(int pageNo) => false;

        public virtual bool IsHorizontalPage(int pageNo)
        {
            var size = GetActualPageSize(pageNo);
            return size.Width > size.Height;
        }

        public virtual bool AllHorizontalPage()
        {
            for (int pageNo = 1; pageNo <= MaxDocumentPageNo; pageNo++)
            {
                if (!IsHorizontalPage(pageNo))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Works out the sheets the document fills with the current layout: 1 to MaxPrintNo, or 0 to 0
        /// for an empty document. CurrentPrintNo is kept inside that range.
        /// </summary>
        public void CalcPrintNoInfo()
        {
            int pages = MaxDocumentPageNo;
            int perSheet = XPrintSettings.PagesPerSheet;
            MinPrintNo = pages > 0 ? 1 : 0;
            MaxPrintNo = (pages + perSheet - 1) / perSheet;
            CurrentPrintNo = Math.Max(MinPrintNo, Math.Min(MaxPrintNo, CurrentPrintNo));
        }

        /// <summary>Draws one page; the subclass renders the page content.</summary>
        protected virtual void DrawPage(XPrintDrawPageArgs e)
        {
        }

        /// <summary>
        /// Draws printed sheet printNo on white at the cached paper size, one pixel a hundredth of an inch.
        /// </summary>
        public Image RenderPreviewImage(int printNo)
        {
            var bounds = PrinterSettingsCache.Bounds.IsEmpty ? DefaultPageSettings.Bounds : PrinterSettingsCache.Bounds;
            var image = new Bitmap(Math.Max(1, bounds.Width), Math.Max(1, bounds.Height));
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                var margins = DefaultPageSettings.Margins;
                var area = new RectangleF(margins.Left, margins.Top, bounds.Width - margins.Left - margins.Right, bounds.Height - margins.Top - margins.Bottom);
                DrawSheet(graphics, printNo, area, true);
            }
            return image;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            CalcPrintNoInfo();
            GetPrintNoRange(out _nextPrintNo, out _lastPrintNo);
            if (_lastPrintNo < _nextPrintNo)
            {
                e.Cancel = true;
            }
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            // The printer graphics start at the printable area, not at the paper's corner.
            var area = new RectangleF(e.MarginBounds.X - e.PageSettings.HardMarginX, e.MarginBounds.Y - e.PageSettings.HardMarginY, e.MarginBounds.Width, e.MarginBounds.Height);
            DrawSheet(e.Graphics, _nextPrintNo, area, false);
            _nextPrintNo++;
            e.HasMorePages = _nextPrintNo <= _lastPrintNo;
        }

        /// <summary>
        /// The sheets PrinterSettings asks for, inside MinPrintNo..MaxPrintNo.
        /// </summary>
        internal void GetPrintNoRange(out int from, out int to)
        {
            switch (PrinterSettings.PrintRange)
            {
                case PrintRange.SomePages:
                    from = Math.Max(MinPrintNo, PrinterSettings.FromPage);
                    to = Math.Min(MaxPrintNo, PrinterSettings.ToPage);
                    break;
                case PrintRange.CurrentPage:
                    from = to = CurrentPrintNo;
                    break;
                default:
                    from = MinPrintNo;
                    to = MaxPrintNo;
                    break;
            }
            if (from < 1)
            {
                from = 1;
            }
        }

        internal void DrawSheet(Graphics graphics, int printNo, RectangleF area, bool isPreview)
        {
            int rows = XPrintSettings.PrintMode == XPrintMode.Normal ? 1 : Math.Max(1, XPrintSettings.Row);
            int columns = XPrintSettings.PrintMode == XPrintMode.Normal ? 1 : Math.Max(1, XPrintSettings.Column);
            int perSheet = rows * columns;
            float cellWidth = area.Width / columns;
            float cellHeight = area.Height / rows;
            int firstPage = (printNo - 1) * perSheet + 1;
            for (int i = 0; i < perSheet; i++)
            {
                int pageNo = firstPage + i;
                if (pageNo < 1 || pageNo > MaxDocumentPageNo)
                {
                    break;
                }
                int row = XPrintSettings.PageOrder == XPrintPageOrder.Horizontal ? i / columns : i % rows;
                int column = XPrintSettings.PageOrder == XPrintPageOrder.Horizontal ? i % columns : i / rows;
                var cell = new RectangleF(area.X + column * cellWidth, area.Y + row * cellHeight, cellWidth, cellHeight);
                var size = GetActualPageSize(pageNo);
                bool rotation = XPrintSettings.AutoRotation && size.Width > size.Height != cell.Width > cell.Height;
                if (rotation)
                {
                    size = new SizeF(size.Height, size.Width);
                }
                DrawPage(new XPrintDrawPageArgs(graphics, pageNo, FitRectangle(size, cell), rotation, isPreview));
            }
            if (WatermarkSettings.DrawWatermarkEnabled)
            {
                DrawWatermark(graphics, area);
            }
        }

        /// <summary>The largest rectangle of the page's proportions centred in the cell.</summary>
        internal static RectangleF FitRectangle(SizeF pageSize, RectangleF cell)
        {
            if (pageSize.Width <= 0 || pageSize.Height <= 0)
            {
                return cell;
            }
            float scale = Math.Min(cell.Width / pageSize.Width, cell.Height / pageSize.Height);
            float width = pageSize.Width * scale;
            float height = pageSize.Height * scale;
            return new RectangleF(cell.X + (cell.Width - width) / 2, cell.Y + (cell.Height - height) / 2, width, height);
        }

        private void DrawWatermark(Graphics graphics, RectangleF area)
        {
            var settings = WatermarkSettings;
            if (string.IsNullOrEmpty(settings.Text) || settings.Font == null || settings.Brush == null)
            {
                return;
            }
            var state = graphics.Save();
            try
            {
                graphics.SetClip(area);
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                var textSize = graphics.MeasureString(settings.Text, settings.Font);
                var baseTransform = graphics.Transform;
                float stepX = textSize.Width + settings.HGap;
                float stepY = textSize.Height + settings.VGap;
                // The anchor cell sits at the dock position; copies repeat from it in every direction.
                int dock = (int)settings.Dock;
                float anchorX = area.X + (area.Width - textSize.Width) * (dock % 3) / 2;
                float anchorY = area.Y + (area.Height - textSize.Height) * (dock / 3) / 2;
                float startX = anchorX - (float)Math.Ceiling((anchorX - area.X + textSize.Width) / stepX) * stepX;
                float startY = anchorY - (float)Math.Ceiling((anchorY - area.Y + textSize.Height) / stepY) * stepY;
                for (float y = startY; y < area.Bottom + textSize.Height; y += stepY)
                {
                    for (float x = startX; x < area.Right + textSize.Width; x += stepX)
                    {
                        graphics.TranslateTransform(x + textSize.Width / 2, y + textSize.Height / 2);
                        graphics.RotateTransform(-settings.Angle);
                        graphics.DrawString(settings.Text, settings.Font, settings.Brush, -textSize.Width / 2, -textSize.Height / 2);
                        graphics.Transform = baseTransform;
                    }
                }
            }
            finally
            {
                graphics.Restore(state);
            }
        }
    }
}
