/*
 * Holds one page's state for a thumbnail list: the document it renders from, its load-time page
 * number, its current position, the rendered image and the display size, and raises change
 * notifications for the bound values. PageIndex is set once when the list is loaded, while
 * PageCount is renumbered as pages move. Each instance also gets its own generated id string.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PDFConverter.Pdf.Net;
using System;
using System.Windows.Media;

namespace PDFConverter.ViewModel
{
    public class PDFPageInfoModel : ObservableObject
    {
        public string PDFPath { get; set; }

        public PdfDocument PDFDocument;

        public int PageIndex { get; set; }


        private ImageSource _pageImage;
        public ImageSource PageImage
        {
            get { return _pageImage; }
            set
            {
                _pageImage = value;
                OnPropertyChanged("PageImage");
            }
        }



        private int pageCount { get; set; }
        public int PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                pageCount = value;
                OnPropertyChanged("PageCount");
            }
        }
        private int rotateAngle { get; set; }
        public int RotateAngle
        {
            get
            {
                return rotateAngle;
            }
            set
            {
                // Adding 360 before the modulo keeps results in 0..359 for inputs down to -360, so
                // -90 becomes 270 and 450 becomes 90.
                rotateAngle = (value + 360) % 360;
                OnPropertyChanged("RotateAngle");
            }
        }

        private double _imageWidth;
        public double ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                _imageWidth = value;
                OnPropertyChanged("ImageWidth");
            }
        }

        private double _imageHeight;
        public double ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                _imageHeight = value;
                OnPropertyChanged("ImageHeight");
            }
        }

        public string PageID { get; private set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Drops the image and document references but keeps position and size, so a cleared page
        /// no longer holds on to the document.
        /// </summary>
        public void Clear()
        {
            PageImage = null;
            PDFDocument = null;
        }
    }

}
