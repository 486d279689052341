using System.Windows.Forms;

namespace PDFConverter
{
    public partial class PDFConverter : Form
    {
        /// <summary>
        /// Pages (or page images) a trial run keeps from each result.
        /// </summary>
        internal const int FreeVersionLimit = 3;

        /// <summary>
        /// What a worker thread gets: the source file, its output (a file or a folder, as the
        /// handler computes it), the list row whose status column it updates and the form.
        /// </summary>
        public class ThreadData
        {
            public string _filePathName;
            public string _outputFilePathName;
            public ListViewItem _lvi;
            public PDFConverter _pdfConvertor;

            public ThreadData(string filePathName, string outputFilePathName, ListViewItem lvi, PDFConverter pdfConvertor)
            {
                _filePathName = filePathName;
                _outputFilePathName = outputFilePathName;
                _lvi = lvi;
                _pdfConvertor = pdfConvertor;
            }

            public ThreadData(PDFConverter pdfConvertor)
            {
                _pdfConvertor = pdfConvertor;
            }
        }
    }
}
