using System.Drawing;

namespace PDFConverter.Properties
{
    /// <summary>
    /// The bitmaps the form's buttons and arrow labels show. The pictures are not in the tree: each is
    /// a blank (transparent) placeholder of button-icon size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap add_file => Blank();
        internal static Bitmap add_folder => Blank();
        internal static Bitmap bottom => Blank();
        internal static Bitmap buy => Blank();
        internal static Bitmap clean => Blank();
        internal static Bitmap down => Blank();
        internal static Bitmap menu => Blank();
        internal static Bitmap open_folder => Blank();
        internal static Bitmap register => Blank();
        internal static Bitmap run => Blank();
        internal static Bitmap top => Blank();
        internal static Bitmap up => Blank();

        private static Bitmap Blank()
        {
            return new Bitmap(32, 32);
        }
    }
}
