/*
 * Represents one PDF in the print list, which it both previews and prints. The constructor reads
 * the page count and records a failure in LoadState and LoadFailedReason rather than throwing.
 * TargetPath is the source, so the preview shows the source itself. The preview keeps one document
 * open in previewDocument, opened by the first RenderImage or by ConvertToImages and released in
 * Dispose. Execute packs the shared PrintPramaModel into a PDFConvertArg, passes it to PdfPrintAPI
 * and forwards that API's progress, completion and failure events to the base handlers.
 */
using PDFConverter.API;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.ViewModel;
using System;
using System.IO;
using System.Windows.Media;

namespace PDFConverter.Models
{
    /// <summary>
    /// A PDF in the print list: it previews its pages and, when run, hands the file with the
    /// shared print settings (PrintPramaModel) to PdfPrintAPI.
    /// </summary>
    public class PrintTaskModel : ConvertTaskModel
    {
        /// <summary>
        /// Held open between renders so that showing each page does not reload the file.
        /// </summary>
        private PdfiumViewer.PdfDocument previewDocument;
        /// <summary>
        /// The running print job's API, kept so Dispose can remove the handlers Execute added.
        /// </summary>
        private ConvertAPIBase printer;

        public PrintTaskModel(string sourcePath) : base(sourcePath)
        {
            ConvertType = ConvertType.PDFPrint;
            DecryptFilePath = sourcePath;
            TargetPath = sourcePath;
            try
            {
                using (var document = PdfiumViewer.PdfDocument.Load(sourcePath))
                {
                    TotalPage = document.PageCount;
                }
            }
            catch (Exception exception)
            {
                LoadState = LoadState.Failed;
                LoadFailedReason = exception.Message;
            }
        }

        /// <summary>
        /// Settings of the print job, set by the print page before it starts.
        /// </summary>
        public PrintPramaModel PrintPramaModel { get; set; }

        private bool colorValue;
        /// <summary>
        /// True for the file whose pages the print page previews.
        /// </summary>
        public bool ColorValue
        {
            get => colorValue;
            set => SetProperty(ref colorValue, value);
        }

        private int currentPage = 1;
        public int CurrentPage
        {
            get => currentPage;
            set => SetProperty(ref currentPage, value);
        }

        private ImageSource currentImage;
        public ImageSource CurrentImage
        {
            get => currentImage;
            set => SetProperty(ref currentImage, value);
        }

        /// <summary>
        /// Opens the file whose pages are previewed.
        /// </summary>
        public void ConvertToImages(string filePath)
        {
            if (!File.Exists(filePath))
                return;
            // Closes the previously opened file before replacing it.
            previewDocument?.Dispose();
            previewDocument = PdfiumViewer.PdfDocument.Load(filePath);
        }

        /// <summary>
        /// Shows page pageIndex (from 0) as CurrentImage.
        /// </summary>
        public async void RenderImage(int pageIndex)
        {
            // On first use this opens TargetPath; if that file is missing, previewDocument stays
            // null and the next check returns.
            if (previewDocument == null)
                ConvertToImages(TargetPath);
            // Indices run from 0: a 5-page file accepts 0 to 4, and 5 leaves CurrentImage
            // unchanged.
            if (previewDocument == null || pageIndex < 0 || pageIndex >= previewDocument.PageCount)
                return;
            var image = await ImageHelp.GetPDFImageForPageIndex(previewDocument, pageIndex);
            // A null render keeps the page that was shown before.
            if (image != null)
                CurrentImage = image;
        }

        internal override void Execute()
        {
            if (ExecuteState != ExecuteState.Waiting)
                return;
            var arg = new PDFConvertArg
            {
                FileNameWithoutExtension = Path.GetFileNameWithoutExtension(SourcePath),
                FileFullPath = SourcePath,
                TotalPage = TotalPage,
                TaskID = TaskId,
                SavePath = Path.GetDirectoryName(SourcePath),
                OutPutExtension = "pdf",
                ConvertType = ConvertType.PDFPrint,
                printPramaModel = PrintPramaModel,
            };
            printer = new PdfPrintAPI(arg);
            // The handlers are attached before Convert so that events it raises reach this task.
            printer.OnConvertProcessChanged += OnConvertProcessChanged;
            printer.OnConvertCompleted += OnConvertCompleted;
            printer.OnConvertFailed += OnConvertFailed;
            ExecuteState = ExecuteState.Executing;
            printer.Convert();
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the handlers drops the API's references to this task before the preview
            // file is closed.
            if (printer != null)
            {
                printer.OnConvertProcessChanged -= OnConvertProcessChanged;
                printer.OnConvertCompleted -= OnConvertCompleted;
                printer.OnConvertFailed -= OnConvertFailed;
                printer = null;
            }
            previewDocument?.Dispose();
            previewDocument = null;
            base.Dispose(disposing);
        }
    }
}
