using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using PDFConverter.Models;

namespace PDFConverter.Helper
{
    /// <summary>
    /// The user's saved signatures: PNG files in a folder of the roaming AppData, at most
    /// <see cref="MaxCount"/>, oldest first.
    /// </summary>
    public partial class SignatureFiles
    {
        public const int MaxCount = 10;

        public static SignatureFiles Instance { get; } = new SignatureFiles(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFConvert", "Signatures"));

        public SignatureFiles(string folder)
        {
            Folder = folder;
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*.png").OrderBy(File.GetCreationTimeUtc))
                {
                    Items.Add(new SignatureImageItem(file));
                }
            }
        }

        public string Folder { get; }

        public ObservableCollection<SignatureImageItem> Items { get; } = new ObservableCollection<SignatureImageItem>();

        public bool IsFull => Items.Count >= MaxCount;

        /// <summary>
        /// Saves the image as a new signature; null when the store is full.
        /// </summary>
        public SignatureImageItem Save(BitmapSource image)
        {
            if (IsFull)
            {
                return null;
            }
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".png");
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = File.Create(path))
            {
                encoder.Save(stream);
            }
            var item = new SignatureImageItem(path);
            Items.Add(item);
            return item;
        }

        public void Delete(SignatureImageItem item)
        {
            if (item != null && Items.Remove(item) && File.Exists(item.Path))
            {
                File.Delete(item.Path);
            }
        }
    }
}
