/*
 * Represents one file in the bulk print list: its path, the print document built for it and a
 * bindable checked state; disposing it disposes the document.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.IO;
using System.Windows;

namespace PDFConverter.Controls.Print
{
    public class XBulkPrintListItem : ObservableObject, IDisposable
    {
        private bool _disposed;
        private bool _isChecked;

        public string FullFileName { get; set; }

        public string FileName => Path.GetFileName(FullFileName);

        public XPrintDocument Document { get; set; }

        /// <summary>
        /// Zero when no document is attached.
        /// </summary>
        public int MaximumPage => Document?.MaxDocumentPageNo ?? 0;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated disposal a no-op; the document is released and cleared only on
        /// explicit disposal, not on the finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                Document?.Dispose();
                Document = null;
            }
            _disposed = true;
        }


    }
}
