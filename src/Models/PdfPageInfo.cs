using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace PDFConverter.Models
{
    /// <summary>
    /// One page (PageIndex from 1) in a page picker: its thumbnail, check mark and rotation.
    /// </summary>
    public class PdfPageInfo : ObservableObject
    {
        private int pageIndex;
        public int PageIndex
        {
            get => pageIndex;
            set => SetProperty(ref pageIndex, value);
        }

        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        private ImageSource pageImage;
        public ImageSource PageImage
        {
            get => pageImage;
            set => SetProperty(ref pageImage, value);
        }

        private int rotateAngle;
        /// <summary>
        /// Clockwise rotation in degrees, kept in 0..359.
        /// </summary>
        public int RotateAngle
        {
            get => rotateAngle;
            set => SetProperty(ref rotateAngle, ((value % 360) + 360) % 360);
        }
    }
}
