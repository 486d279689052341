using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace PDFConverter.Services.PDFEditor
{
    /// <summary>
    /// Loads the cover image of a recent file off the UI thread, decoded at the width it is shown at.
    /// </summary>
    public class RecentFileThumbnailService
    {
        public static RecentFileThumbnailService Instance { get; } = new RecentFileThumbnailService();

        /// <summary>
        /// The file is read whole, so it is not kept open; the frozen image can cross threads. A
        /// missing file throws.
        /// </summary>
        public Task<BitmapSource> LoadAsync(string path, int decodePixelWidth, CancellationToken cancellationToken)
        {
            return Task.Run<BitmapSource>(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var bytes = File.ReadAllBytes(path);
                cancellationToken.ThrowIfCancellationRequested();
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = decodePixelWidth;
                image.StreamSource = new MemoryStream(bytes);
                image.EndInit();
                image.Freeze();
                return image;
            }, cancellationToken);
        }
    }
}
