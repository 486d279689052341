using System;
using System.Linq;
using System.Windows;

namespace PDFConverter.Controls.Print
{
    /// <summary>
    /// Prints several documents with one set of settings. The caller says how a chosen file becomes a
    /// print document (LoadPrintDocumentFunc) and may hand in documents already open (AddFile).
    /// </summary>
    public partial class XBulkPrintWindow : Window
    {
        public XBulkPrintWindowVm Vm { get; }

        public XBulkPrintWindow()
        {
            InitializeComponent();
            Vm = new XBulkPrintWindowVm { View = this, CloseAction = Close };
            DataContext = Vm;
        }

        public string Filter
        {
            get => Vm.Filter;
            set => Vm.Filter = value;
        }

        public Func<string, XPrintDocument?> LoadPrintDocumentFunc
        {
            get => Vm.LoadPrintDocumentFunc;
            set => Vm.LoadPrintDocumentFunc = value;
        }

        /// <summary>
        /// Queues a document already loaded; the first document queued becomes the current one.
        /// </summary>
        public void AddFile(string fullFileName, XPrintDocument document)
        {
            if (document == null)
            {
                return;
            }
            Vm.XBulkPrintList.Add(new XBulkPrintListItem { FullFileName = fullFileName, Document = document, IsChecked = true });
            if (Vm.CurrentPrintItem == null)
            {
                Vm.CurrentPrintItem = Vm.XBulkPrintList.FirstOrDefault();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Closing by the title bar releases the documents too; the view model's own close has
            // already run when it closed the window.
            Vm.CloseAction = null;
            Vm.Close();
            base.OnClosed(e);
        }
    }
}
