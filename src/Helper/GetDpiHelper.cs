using System;
using System.Windows;
using System.Windows.Media;

namespace PDFConverter.Helper
{
    /// <summary>
    /// The screen DPI the program draws at.
    /// </summary>
    public static class GetDpiHelper
    {
        /// <summary>
        /// The main window's DPI once it is shown; before that, the primary screen's.
        /// </summary>
        public static DpiInfo GetCurrentDpi()
        {
            var window = Application.Current?.MainWindow;
            if (window != null && PresentationSource.FromVisual(window) != null)
            {
                var scale = VisualTreeHelper.GetDpi(window);
                return new DpiInfo(scale.PixelsPerInchX, scale.PixelsPerInchY);
            }
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return new DpiInfo(graphics.DpiX, graphics.DpiY);
            }
        }
    }

    /// <summary>
    /// Horizontal and vertical dots per inch.
    /// </summary>
    public readonly struct DpiInfo
    {
        public DpiInfo(double horizontalDpi, double verticalDpi)
        {
            HorizontalDpi = horizontalDpi;
            VerticalDpi = verticalDpi;
        }

        public double HorizontalDpi { get; }

        public double VerticalDpi { get; }
    }
}
