/*
 * Minimal property-change base: OnPropertyChanged raises PropertyChanged, filling in the caller's
 * member name when none is passed, and does nothing when no handler is attached.
 */
using PDFConverter.Helper;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PDFConverter.Models
{
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
