/*
 * Same editing setup as the first page-edit view model, but built on the second base class. It
 * keeps a selection brush, copies each new brush into the document content's BrushDrawA, and
 * reports itself as not a preview.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PDFConverter.Extension;

namespace PDFConverter.ViewModel.PDFDoc
{
    public class PdfDocPageEditViewModel2 : PDFDocPageViewModelBase2
    {
        private SolidColorBrush _currentSelectBursh = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3D00"));

        public SolidColorBrush CurrentSelectBursh
        {
            get { return _currentSelectBursh; }
            set { _currentSelectBursh = value; OnPropertyChanged(nameof(CurrentSelectBursh));
                // The change notification is raised first, then the brush is copied into
                // CurrentPdfDocumentContent, which must not be null here.
                this.CurrentPdfDocumentContent.BrushDrawA = _currentSelectBursh;
            }
        }
        public PdfDocPageEditViewModel2()
        {

        }
        protected override bool IsPreview()
        {
            return false;
        }
    }
}
