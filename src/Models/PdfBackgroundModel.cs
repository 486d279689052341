/*
 * Observable model for a page background choice, holding two brushes and a display name.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using System.Windows.Media;

namespace PDFConverter.Models
{
    public class PdfBackgroundModel : ObservableObject
    {
        private Brush _backgroundBrush;
        private string _backgroundName;
        private Brush _brush;

        public Brush BackgroundBrush
        {
            get => _backgroundBrush;
            set
            {
                // BackgroundBrush and BackgroundName raise a change on every set, even for the
                // same value, whereas Brush raises one only when its value differs.
                _backgroundBrush = value;
                OnPropertyChanged(nameof(BackgroundBrush));
            }
        }

        public Brush Brush
        {
            get => _brush;
            set => SetProperty(ref _brush, value, nameof(Brush));
        }

        public string BackgroundName
        {
            get => _backgroundName;
            set
            {
                _backgroundName = value;
                OnPropertyChanged(nameof(BackgroundName));
            }
        }

    }
}
