using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PDFConverter.Helper;
using PDFConverter.Pdf.Wpf.Controls;

namespace PDFConverter.Controls
{
    /// <summary>
    /// Signature pad shown in a dialog: the strokes drawn are saved as a new signature (PNG with a
    /// transparent background) and the dialog closes with true; the editor then offers it.
    /// </summary>
    public partial class SignatureControl : UserControl
    {
        public SignatureControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The editor the signature is for.
        /// </summary>
        public PdfEditor PdfEditor { get; set; }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            inkCanvas.Strokes.Clear();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        /// <summary>
        /// Nothing drawn saves nothing; only the strokes' bounds are kept.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (inkCanvas.Strokes.Count == 0)
            {
                return;
            }
            var bounds = inkCanvas.Strokes.GetBounds();
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));
                inkCanvas.Strokes.Draw(dc);
            }
            var bitmap = new RenderTargetBitmap((int)System.Math.Ceiling(bounds.Width), (int)System.Math.Ceiling(bounds.Height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            Close(SignatureFiles.Instance.Save(bitmap) != null);
        }

        private void Close(bool result)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = result;
            }
        }
    }
}
