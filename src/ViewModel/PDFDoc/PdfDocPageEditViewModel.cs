/*
 * Holds the settings for the page-editing variant of the PDF document page view model. It keeps a
 * selection brush and copies each newly assigned brush into the current document content's
 * BrushDrawA. The open dialog filter and the extension check both accept only .pdf files, and the
 * view model reports itself as not a preview.
 */
using PDFConverter.Views;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PDFConverter.Extension;

namespace PDFConverter.ViewModel.PDFDoc
{
    public class PdfDocPageEditViewModel : PDFDocPageViewModelBase
    {
        /// <summary>
        /// Starts from a fixed hex color. This first value reaches CurrentPdfDocumentContent only
        /// when the setter runs.
        /// </summary>
        private SolidColorBrush _currentSelectBursh = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3D00"));

        public SolidColorBrush CurrentSelectBursh
        {
            get { return _currentSelectBursh; }
            set { _currentSelectBursh = value; OnPropertyChanged(nameof(CurrentSelectBursh));
                // The setter dereferences CurrentPdfDocumentContent, so that content must already
                // be set before a brush is assigned.
                this.CurrentPdfDocumentContent.BrushDrawA = _currentSelectBursh;
            }
        }


        protected override string OpenFileFilter
        {
            get { return "PDF(*.pdf)|*.pdf"; }
        }

        protected override IEnumerable<string> AllowedFileExtensions
        {
            get { yield return ".pdf"; }
        }

        public PdfDocPageEditViewModel()
        {
         
        }

        protected override bool IsPreview()
        {
            return false;
        }
    }
}
