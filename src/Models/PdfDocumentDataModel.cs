/*
 * Holds one open PDF for page editing and preview. The constructor opens the file with PdfSharp as
 * the editable document, builds a PdfiumViewer copy for display, creates either a preview view or
 * a full control view, and wires the add-page and remove-page commands. Each edit (deleting a
 * page, inserting an image page, moving a page) changes the PdfSharp document and then calls
 * UpgradeCurrentPreviewPdfDocument. That method saves the document into memory and reloads it as
 * the new preview, under a lock shared by all instances. Zoom and the drawing-tool properties are
 * bindable settings for the views; Dispose drops the view reference and releases the editable
 * document.
 */
using CommunityToolkit.Mvvm.Input;
using DrawTools;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PDFConverter.Utils;
using PDFConverter.Views.ControlViews;
using Microsoft.Win32;

namespace PDFConverter.Models
{
    public sealed class PdfDocumentDataModel : BaseModel,IDisposable
    {
        //防止 pdf 预览的问题
        static readonly object _previewDocumentUpgradeLocker = new object ();

        /// <summary>
        /// Set on the first Dispose call, so that later calls, including the one from the
        /// finalizer, return immediately.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// 是否预览
        /// </summary>
        public bool IsPreview { get; set; }

        /// <summary>
        /// 文档 UI对应的实例，一般为 PdfDocumentControlView 或 PdfDocPreviewControlView
        /// </summary>
        UIElement _currentPdfDocumentUiElementInstance { get; set; }

        public UIElement CurrentPdfDocumentUiElementInstance
        {
            get => _currentPdfDocumentUiElementInstance;
            set
            {
                _currentPdfDocumentUiElementInstance = value;
                OnPropertyChanged(nameof(CurrentPdfDocumentUiElementInstance));
            }
        }

        /// <summary>
        /// 文件的最原始路径。自保存后第一次打开的绝对路径，便于后续功能操作修改
        /// </summary>
        public string OriginalFilePath { get; private set; }

        /// <summary>
        /// 文件是否改变。编辑文件后被置为 True
        /// </summary>
        bool IsFileModified { get; set; }

        double _zoom { get; set; } = 1;
        public double Zoom
        {
            get => _zoom;
            set
            {
                // Zoom is clamped to 0.4..5: 0.2 becomes 0.4, 7 becomes 5, and 1.5 stays 1.5.
                _zoom = value < 0.4? 0.4: value > 5 ? 5 : value;
                OnPropertyChanged(nameof(Zoom));
            }
        }

        /// <summary>
        /// Reads through CurrentPdfDocument, so it throws a NullReferenceException once that
        /// document is null, e.g. after Dispose.
        /// </summary>
        public PdfDocumentInformation CurrentPdfDocumentInformation => CurrentPdfDocument.Info;

        PdfDocument _currentPdfDocument { get; set; }

        /// <summary>
        /// 当前编辑的 PDFDocument，会在页面区域进行修改移除等操作
        /// </summary>
        public PdfDocument CurrentPdfDocument
        {
            get => _currentPdfDocument;
            set
            {
                // Assigning a new document disposes the old one first, so this model owns every
                // document set here. Both notifications fire because the info property depends on
                // this one.
                _currentPdfDocument?.Dispose();
                _currentPdfDocument = value;
                OnPropertyChanged(nameof(CurrentPdfDocument));
                OnPropertyChanged(nameof(CurrentPdfDocumentInformation));
            }
        }

        PdfiumViewer.PdfDocument _currentPreviewPdfDocument { get; set; }

        /// <summary>
        /// 预览的PDFDocument，专门被预览区域使用，其中的修改操作均不会修改到此
        /// </summary>
        public PdfiumViewer.PdfDocument CurrentPreviewPdfDocument
        {
            get => _currentPreviewPdfDocument;
            set
            {
                // Unlike CurrentPdfDocument, this setter doesn't dispose the old value;
                // UpgradeCurrentPreviewPdfDocument disposes the old preview before it assigns a
                // new one.
                _currentPreviewPdfDocument = value;
                OnPropertyChanged(nameof(CurrentPreviewPdfDocument));
            }
        }

        /// <summary>
        /// 减少页面
        /// </summary>
        public RelayCommand<int> MinusPageCommand { get; set; }

        /// <summary>
        /// 新增一页内容
        /// </summary>
        public RelayCommand<int> AddPageCommand { get; set; }

        DrawToolType _drawingTypeA = DrawToolType.Pointer;
        public DrawToolType DrawingTypeA
        {
            get => _drawingTypeA;
            set
            {
                _drawingTypeA = value;
                OnPropertyChanged(nameof(DrawingTypeA));
            }
        }

        uint _strokeA = 5;
        public uint StrokeA
        {
            get => _strokeA;
            set
            {
                _strokeA = value;
                OnPropertyChanged(nameof(StrokeA));
            }
        }

        double _fontA = 12;
        public double FontA
        {
            get => _fontA;
            set
            {
                _fontA = value;
                OnPropertyChanged(nameof(FontA));
            }
        }


        /// <summary>
        /// The default drawing brush is parsed from a hex colour string.
        /// </summary>
        private SolidColorBrush _brushDrawA = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF3D00"));
        public SolidColorBrush BrushDrawA
        {
            get => _brushDrawA;
            set
            {
                _brushDrawA = value;
                OnPropertyChanged(nameof(BrushDrawA));
            }
        }

        public PdfDocumentDataModel(string fileFullName, bool isPreview = false)
        {
            IsPreview = isPreview;
            OriginalFilePath = fileFullName;

            CurrentPdfDocument = PdfReader.Open(fileFullName);
            
            //也可以实现读取流，但是修改文档时会出错

            using (var stream = new FileStream(fileFullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                CurrentPdfDocument = PdfReader.Open(fileFullName);
            }
            
            // The title becomes the file name with its extension, e.g. "report.pdf".
            CurrentPdfDocumentInformation.Title = new System.IO.FileInfo(fileFullName).Name;

            //转化预览文档
            UpgradeCurrentPreviewPdfDocument();

            //依据预览设置生成对应的显示实例
            CurrentPdfDocumentUiElementInstance = GetDocumentUIElement(isPreview);
            

            //绑定命令：减页
            MinusPageCommand = new RelayCommand<int>(MinusPage, CanMinusPage);
            // MinusPage runs only while CanMinusPage allows it, so the last remaining page can't
            // be removed; AddPage has no such check.
            AddPageCommand = new RelayCommand<int>(AddPage);
        }

        /// <summary>
        /// Each view is built around this model, and its Instance element is what the model exposes
        /// for display.
        /// </summary>
        UIElement GetDocumentUIElement(bool isPreview)
        {
            if (isPreview)
            {
                PdfDocPreviewControlView pdfDocPreviewControlView = new PdfDocPreviewControlView(this);
                return pdfDocPreviewControlView.Instance;
            }

            PdfDocumentControlView pdfDocumentControlView = new PdfDocumentControlView(this);
            return pdfDocumentControlView.Instance;
        }

        #region Call Back Function
        /// <summary>
        /// 判断是否能减页
        /// </summary>
        /// <param name="pageIndex">页面数</param>
        /// <returns></returns>
        bool CanMinusPage(int pageIndex)
        {
            // The page index is ignored; only the page count decides, so any index is allowed
            // while two or more pages remain.
            if (CurrentPdfDocument.PageCount <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除一页页面
        /// </summary>
        /// <param name="pageIndex"></param>
        void MinusPage(int pageIndex)
        {
            DeletePage(pageIndex);
        }

        void AddPage(int pageIndex)
        {
            AddFileMethod(pageIndex);
        }
        
        /// <summary>
        /// 添加页
        /// </summary>
        /// <param name="pageIndex"></param>
        void AddFileMethod(int pageIndex)
        {
            // An analytics event is reported as "Begin" before the dialog opens, then as "Finish"
            // or "Cancel" depending on the dialog result.
            string eventCategory = "PDF_Edit";
            string eventAction = "Insert_Page";
            string tabName = "Add_File_Select";
            //用插入的方式添加多页
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "ImageFiles|*.jpg;*.png;*.jpeg;*.bmp";
            openFileDialog.Multiselect = false;
            BelviLixAnalysisManager.TrackCustomEventReport(eventCategory, eventAction, tabName, "Begin");

            if (openFileDialog.ShowDialog() == true)
            {
                BelviLixAnalysisManager.TrackCustomEventReport(eventCategory, eventAction, tabName, "Finish");
                // The image is loaded from the chosen file and inserted after the requested page:
                // a pageIndex of 0 inserts it at index 1.
                var imageSource = new BitmapImage(new Uri(openFileDialog.FileName));
                //插入一页
                AddNewPage(imageSource, pageIndex + 1);
            }
            else
            {
                BelviLixAnalysisManager.TrackCustomEventReport(eventCategory, eventAction, tabName, "Cancel");
            }


        }

        public void SwitchPageIndex(int droppedIndex,int targetIndex)
        {
            // The page moves within the editable document, and the preview is then rebuilt so the
            // views show the new order.
            CurrentPdfDocument.Pages.MovePage(droppedIndex, targetIndex);
            UpgradeCurrentPreviewPdfDocument();

            string eventCategory = "PDF_Edit";
            string eventAction = "Page_Sorting";
            string tabName = "Drag_to_Sort";
            BelviLixAnalysisManager.TrackCustomEventReport(eventCategory, eventAction, tabName, "Finish");
        }

        #endregion

        #region Main Func
        void DeletePage(int pageIndex)
        {
            // The page is removed by zero-based index from the editable document; the preview
            // shows the change only after the rebuild below.
            CurrentPdfDocument.Pages.RemoveAt(pageIndex);
            //是否改变文件被标记
            IsFileModified = true;
            //转化预览文档
            UpgradeCurrentPreviewPdfDocument();

            string eventCategory = "PDF_Edit";
            string eventAction = "Delete_Page";
            string tabName = "Add_File_Select";
            BelviLixAnalysisManager.TrackCustomEventReport(eventCategory, eventAction, tabName, "Finish");
        }

        void AddNewPage(BitmapSource bitmapSource, int pageIndex)
        {
            //新增页面（这是 PdfSharp 的新页面，没有 item）
            PdfPage pdfPage = CurrentPdfDocument.InsertPage(pageIndex);
            //使用 PdfSharp 绘图设备准备在这个新页绘制
            XGraphics xGraphics = XGraphics.FromPdfPage(pdfPage);
            //把需要绘制的 bitmapSource 转化为 PDF 可用的 Image
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            // The bitmap is re-encoded as PNG into memory and the stream is rewound, so
            // XImage.FromStream reads from the start rather than from the end left by Save.
            var imageStream = new MemoryStream();
            encoder.Save(imageStream);
            imageStream.Position = 0;
            XImage xImage = XImage.FromStream(imageStream);
            //写入图像
            xGraphics.DrawImage(xImage, 0, 0);

            //变更文档内容
            IsFileModified = true;
            //转化预览文档
            UpgradeCurrentPreviewPdfDocument();
        }
        #endregion

        #region 释放资源

        /// <summary>
        /// The finalizer passes false, which skips clearing the view reference and only releases
        /// the document.
        /// </summary>
        ~PdfDocumentDataModel() => Dispose(false);

        public void UpgradeCurrentPreviewPdfDocument()
        {
            lock (_previewDocumentUpgradeLocker)
            {
                //如果已经有了，则冲洗更新
                CurrentPreviewPdfDocument?.Dispose();

                // The edited document is saved into memory and loaded by PdfiumViewer, so the
                // preview is a snapshot of all edits made so far; the previous preview was
                // disposed just above.
                MemoryStream memoryStream = new MemoryStream();
                CurrentPdfDocument.Save(memoryStream);

                var pdfDocument = PdfiumViewer.PdfDocument.Load(memoryStream);

                CurrentPreviewPdfDocument = pdfDocument;

                // A full garbage collection is forced after every rebuild, and a rebuild happens
                // on each edit.
                GC.Collect();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because cleanup has already run.
            GC.SuppressFinalize(this);
        }

        [STAThread]
        void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Only an explicit Dispose clears the view reference; the editable document is
            // released on both paths.
            if (disposing)
            {
                //Cleanup managed objects by calling their Dispose() methods.

                CurrentPdfDocumentUiElementInstance = null;
            }
            //Cleanup unmanaged objects
            CurrentPdfDocument?.Dispose();
            CurrentPdfDocument = null;
        }
        #endregion
    }
}
