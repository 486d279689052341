using System.Windows.Media;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;

namespace PDFConverter.Pdf.Wpf.Plugins
{
    /// <summary>
    /// A part added to <see cref="PdfEditor.Plugins"/>: attached to the editor, it gets the mouse input on pages while
    /// the editor has no edit tool, and may tint the pages (<see cref="PageTint"/>).
    /// </summary>
    public abstract class PdfEditorPlugin : IMouseTarget
    {
        public PdfEditor PdfEditor { get; private set; }

        /// <summary>A brush laid over every page, or null.</summary>
        public virtual Brush PageTint => null;

        internal void Attach(PdfEditor editor)
        {
            PdfEditor = editor;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            PdfEditor = null;
        }

        /// <summary>Drops what the plugin has under way, e.g. when the document closes.</summary>
        public virtual void Reset()
        {
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        public virtual void OnMouseDown(int pageIndex, FS_POINTF point)
        {
        }

        public virtual void OnMouseMove(int pageIndex, FS_POINTF point)
        {
        }

        public virtual void OnMouseUp(int pageIndex, FS_POINTF point)
        {
        }
    }
}
