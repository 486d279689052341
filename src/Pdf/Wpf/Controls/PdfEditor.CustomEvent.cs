using System;
using PDFConverter.Pdf.Wpf.Events;
using PDFConverter.ViewModel;

namespace PDFConverter.Pdf.Wpf.Controls
{
    /// <summary>
    /// Named events that parts of the program send each other through the editor (e.g. "PageEditChanged" after the
    /// page-editing panel changed the pages). Kept apart: <c>CustomEventArgs</c> is the screens' type.
    /// </summary>
    public partial class PdfEditor
    {
        public event EventHandler<CustomEventArgs> CustomEvent;

        partial void OnCustomEvent(string eventName, object data)
        {
            CustomEvent?.Invoke(this, new CustomEventArgs(eventName, data));
        }
    }
}
