/*
 * Keeps one task list per PDF target format, and ShowConvertType picks which list the base works
 * on. New files become PDFConvertTaskModel tasks of the type shown when they are added. Changing
 * the Word, image or CAD format re-prepares finished tasks, so starting them again produces the
 * new format.
 */
using PDFConverter.Enums;
using PDFConverter.Models;
using System.Collections.ObjectModel;
using System.IO;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The PDF-to page (main window index 1): one list per target format, the target's options,
    /// and the results beside the sources or in the chosen folder.
    /// </summary>
    public class PDFConvertTaskViewModel : PdfPageViewModelBase
    {
        /// <summary>
        /// Each target keeps its own list, so switching targets keeps the tasks and states of the
        /// other lists.
        /// </summary>
        public ObservableCollection<ConvertTaskModel> Pdf2WordList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Pdf2ExcelList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Pdf2PptList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Pdf2TxtList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Pdf2ImageList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Pdf2HtmlList { get; set; } = new ObservableCollection<ConvertTaskModel>();
        public ObservableCollection<ConvertTaskModel> Pdf2CADList { get; set; } = new ObservableCollection<ConvertTaskModel>();

        public PDFConvertTaskViewModel()
        {
            // The page opens on the Word list.
            ShowConvertType = ConvertType.PDF2Word;
        }

        protected override string EventName => "PDF_Convert";

        /// <summary>
        /// The list of the shown target; null for a type this page does not convert to.
        /// </summary>
        protected override ObservableCollection<ConvertTaskModel> CurrentList
        {
            get
            {
                // Maps each target type to its list. Any other type gives null, which the base
                // members and CreateTaskModel treat as having no list.
                switch (ShowConvertType)
                {
                    case ConvertType.PDF2Word: return Pdf2WordList;
                    case ConvertType.PDF2Excel: return Pdf2ExcelList;
                    case ConvertType.PDF2PPT: return Pdf2PptList;
                    case ConvertType.PDF2TXT: return Pdf2TxtList;
                    case ConvertType.PDF2Image: return Pdf2ImageList;
                    case ConvertType.PDF2Html: return Pdf2HtmlList;
                    case ConvertType.PDF2CAD: return Pdf2CADList;
                    default: return null;
                }
            }
        }

        private WordFormat wordFormat = WordFormat.DOCX;
        public WordFormat WordFormat
        {
            get => wordFormat;
            set
            {
                // Only a real change re-prepares finished tasks. Setting the same format again
                // leaves them as they are.
                if (SetProperty(ref wordFormat, value))
                    ReprepareCompletedTask();
            }
        }

        private ImageFormat imageFormat = ImageFormat.JPG;
        public ImageFormat ImageFormat
        {
            get => imageFormat;
            set
            {
                if (SetProperty(ref imageFormat, value))
                    ReprepareCompletedTask();
            }
        }

        private CADFormat setCADFormat = CADFormat.DWG;
        public CADFormat SetCADFormat
        {
            get => setCADFormat;
            set
            {
                if (SetProperty(ref setCADFormat, value))
                    ReprepareCompletedTask();
            }
        }

        protected override void RightKeyMethod(ConvertType p)
        {
            // The shown list switches to the chosen type first, then the type is handed on to the
            // base handling.
            ShowConvertType = p;
            base.RightKeyMethod(p);
        }

        protected override ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            // When the shown type has no list, the file is refused, and AddNewTask adds nothing.
            if (CurrentList == null)
                return null;
            // The task takes its type from the shown type when it is created, so switching targets
            // later does not change it.
            return new PDFConvertTaskModel(fileInfo.FullName, decryptFilePath)
            {
                ConvertType = ShowConvertType
            };
        }
    }
}
