using System;
using System.Drawing;

namespace PDFConverter.Helper
{
    /// <summary>The screen's DPI (96 at 100 % scaling), for pixel sizes that match what the user sees.</summary>
    public static class GetDpiHelper
    {
        public static Dpi GetCurrentDpi()
        {
            try
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return new Dpi { HorizontalDpi = graphics.DpiX, VerticalDpi = graphics.DpiY };
                }
            }
            catch (Exception)
            {
                return new Dpi { HorizontalDpi = 96, VerticalDpi = 96 };
            }
        }
    }
}
