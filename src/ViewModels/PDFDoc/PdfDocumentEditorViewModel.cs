#nullable disable
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GlobalConfig;
using Torlavex.AppBase;
using Torlavex.Common.TorlavexDev;
using PDFConverter.AI.ViewModel;
using PDFConverter.Controls.Print;
using PDFConverter.Controls;
using PDFConverter.EditorEditTools;
using PDFConverter.EditorPlugins;
using PDFConverter.Enums;
using PDFConverter.Events;
using PDFConverter.Extension;
using PDFConverter.Helper;
using PDFConverter.Interfaces;
using PDFConverter.LimitToast;
using PDFConverter.Models.EditorModels;
using PDFConverter.Models;
using PDFConverter.Pdf;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net.Exceptions;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;
using PDFConverter.Pdf.Wpf.EditTools;
using PDFConverter.Pdf.Wpf.Events;
using PDFConverter.Pdf.Wpf.Extensions;
using PDFConverter.Pdf.Wpf.PdfEdit;
using PDFConverter.Pdf.Wpf.Plugins;
using PDFConverter.Pdf.Wpf.Transactions;
using PDFConverter.Pdf.Wpf;
using PDFConverter.Services;
using PDFConverter.Tool.Utils;
using PDFConverter.Utils;
using PDFConverter.ViewModel.PDFEditor;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels.PDFDoc;
using PDFConverter.Views.PDFEditorViews;
using PDFConverter.Pdf.Wpf.Models;
using PDFConverter.Views.ToolView;
using PDFConverter.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Shell;
using System;
using System.Runtime.CompilerServices;

namespace PDFConverter.ViewModels.PDFDoc;

public class PdfDocumentEditorViewModel : ObservableObject, IUACDrag, IDisposable
{
    private bool _disposed;

    public const int DEFAULT_ZOOM_VALUE = 100;
    public const int MIN_ZOOM = 10;
    public const int MAX_ZOOM = 500;
    public const int MOUSE_WHEEL_ZOOM_VALUE = 25;
    public const int BUTTON_ZOOM_VALUE = 10;

    public PreviewDocument GetPreviewDocument()
    {
        return PreviewHelper.CreateDocument(PdfEditor);
    }

    ~PdfDocumentEditorViewModel()
    {
        Dispose(false);
    }

    #region 背景相关

    /// <summary>
    /// 背景色画板
    /// </summary>
    private Controls.PdfBackgroundAdorner backgroundAdorner;

    /// <summary>
    /// 保存的背景色数据
    /// </summary>
    private Brush PdfBackgroundBrush;

    /// <summary>
    /// 背景色列表
    /// </summary>
    public ObservableCollection<PdfBackgroundModel> PdfBackgrounds { get; set; }

    /// <summary>
    /// 本地存储的背景色数据
    /// </summary>

    private static readonly string SavePath
        = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFConvert", "Background");

    private static readonly string ConfigPath
        = Path.Combine(SavePath, "RecentlyBackground.json");

    /// <summary>
    /// The first preset has a null brush and stands for "no tint". The stored setting for the
    /// current file is matched by preset name, and re-applying it does not write it back (save:
    /// false).
    /// </summary>
    private async void InitBackgrounds()
    {
        PdfBackgrounds.Clear();
        byte alpha1 = 20;
        byte alpha2 = 50;
        PdfBackgrounds.Add(new() { BackgroundBrush = null, BackgroundName = "默认" });
        PdfBackgrounds.Add(new() { BackgroundBrush = new SolidColorBrush(Color.FromArgb(alpha1, 0, 0, 0)), Brush = new SolidColorBrush(Color.FromArgb(alpha2, 0, 0, 0)), BackgroundName = "夜间" });
        PdfBackgrounds.Add(new() { BackgroundBrush = new SolidColorBrush(Color.FromArgb(alpha1, 35, 186, 6)), Brush = new SolidColorBrush(Color.FromArgb(alpha2, 35, 186, 6)), BackgroundName = "护眼" });
        PdfBackgrounds.Add(new() { BackgroundBrush = new SolidColorBrush(Color.FromArgb(alpha1, 186, 117, 9)), Brush = new SolidColorBrush(Color.FromArgb(alpha2, 186, 117, 9)), BackgroundName = "信纸" });
        var list = await GetBackgroundConfig();
        var config = list.FirstOrDefault(x => x.File.Equals(PdfFilePath));
        if (config is not null)
        {
            var bak= PdfBackgrounds.FirstOrDefault(x => x.BackgroundName.Equals(config.Background));
            if (bak is not null)
            {
                SetLayerBackground(bak, false);
            }
        }
    }

    private ICommand _selectPdfBackgroundCommand;

    public ICommand SelectPdfBackgroundCommand => _selectPdfBackgroundCommand ??= new RelayCommand<PdfBackgroundModel>(SelectPdfBackgroundHandle);
    private void SelectPdfBackgroundHandle(PdfBackgroundModel model)
    {
        BelviLixAnalyTool.SendReportFunction("SetBackground");
        SetLayerBackground(model);
    }
    //背景色蒙版
    private void SetLayerBackground(PdfBackgroundModel model, bool save = true)
    {
        if (model is null)
            return;
        BelviLixAnalyTool.SendReportFunction("背景色");
        // The editor's own background is captured once, before any tint, so it can be restored
        // later.
        PdfBackgroundBrush ??= PdfEditor.Background;
        var backgroundPlugin = PdfEditor.Plugins.FirstOrDefault(x => x is BackgroundPlugin) as BackgroundPlugin;
        if (model.BackgroundBrush is not null)
        {
            if (backgroundPlugin is not null)
                backgroundPlugin.Background = model.BackgroundBrush;
            if (save)
                SaveToConfig(PdfFilePath, model);
        }
        else
        {
            if (backgroundPlugin is not null)
                backgroundPlugin.Background = Brushes.Transparent;
            if (save)
                SaveToConfig(PdfFilePath, model);
        }
    }
    //全局背景色
    private void SetBackground(PdfBackgroundModel model, bool save = true)
    {
        if (model is null)
            return;
        PdfEditor.PageBorderColor = Color.FromArgb(0xFF, 211, 211, 211);
        if (model.BackgroundBrush != null)
        {
            PdfBackgroundBrush ??= PdfEditor.Background;
            var brush = model.BackgroundBrush as SolidColorBrush;
            if (brush != null)
            {
                PdfEditor.PageBackColor = Colors.White;
                PdfEditor.PageBackColor = brush.Color;
            }
            PdfEditor.Background = model.BackgroundBrush;

            if (save)
                SaveToConfig(PdfFilePath, model);
        }
        else
        {
            // Restores the editor background captured before the first tint, when one exists.
            if (PdfBackgroundBrush != null)
                PdfEditor.Background = PdfBackgroundBrush;
            PdfEditor.PageBackColor = Colors.White;
            if (save)
                SaveToConfig(PdfFilePath, model);
        }
        PdfEditor.UpdateDocLayout();
    }
    //背景色蒙版特效
    private void SetAdornerBackground(PdfBackgroundModel model, bool save = true)
    {
        if (model is null)
            return;
        BelviLixAnalyTool.SendReportFunction("背景色");
        PdfBackgroundBrush ??= PdfEditor.Background;
        if (model.BackgroundBrush is not null)
        {
            var layer = AdornerLayer.GetAdornerLayer(PdfEditor);
            if (layer is not null)
            {
                if (backgroundAdorner != null)
                {
                    layer.Remove(backgroundAdorner);
                }
                backgroundAdorner = new Controls.PdfBackgroundAdorner(PdfEditor, model.BackgroundBrush);
                layer.Add(backgroundAdorner);
                if (save)
                    SaveToConfig(PdfFilePath, model);
            }
        }
        else
        {
            var layer = AdornerLayer.GetAdornerLayer(PdfEditor);
            if (layer is not null && backgroundAdorner is not null)
            {
                layer.Remove(backgroundAdorner);
                if (save)
                    SaveToConfig(PdfFilePath, model);
            }
        }
    }
    /// <summary>
    /// Reads the whole list, updates or adds the entry for this file, then rewrites the file with
    /// FileMode.Create, so the file is always replaced in full.
    /// </summary>
    private async void SaveToConfig(string pdfFilePath, PdfBackgroundModel model)
    {
        var configs = await GetBackgroundConfig();
        var config = configs.FirstOrDefault(x => x.File.Equals(PdfFilePath));
        if (config is not null)
        {
            config.Background = model.BackgroundName;
        }
        else
        {
            configs.Add(new SaveBackgroundConfig() { Background = model.BackgroundName, File = pdfFilePath });
        }

        using (FileStream fs = new FileStream(SavePath, FileMode.Create, FileAccess.ReadWrite))
        {
            using (StreamWriter sw = new StreamWriter(fs))
            {
                var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(configs);
                await sw.WriteLineAsync(jsonString);
            }
        }
    }
    /// <summary>
    /// Without a stored file the result is an empty list, so callers can add to it.
    /// </summary>
    private async Task<List<SaveBackgroundConfig>> GetBackgroundConfig()
    {
        if (!File.Exists(SavePath))
        {
            return new List<SaveBackgroundConfig>();
        }
        using (FileStream fs = new FileStream(SavePath, FileMode.Open, FileAccess.Read))
        {
            using (StreamReader sr = new StreamReader(fs))
            {
                var jsonString = await sr.ReadToEndAsync();
                return JsonConvert.DeserializeObject<List<SaveBackgroundConfig>>(jsonString);
            }
        }
    }
    #endregion

    /// <summary>
    /// 转换浮动控件viewmodel
    /// </summary>
    public ConvertFloatWidgetViewModel ConvertFloatWidget
    {
        get => _convertFloatWidget;
        set
        {
            _convertFloatWidget = value;
            OnPropertyChanged(nameof(ConvertFloatWidget));
        }
    }

    //灰度AI 开关
    private bool _showAiAssistant;

    public bool ShowAiAssistant
    {
        get => _showAiAssistant;
        set => SetProperty(ref _showAiAssistant, value);
    }

    private ChatBoxViewModel _chatBox;

    /// <summary>
    /// 在线AI小助手
    /// </summary>
    public ChatBoxViewModel ChatBox
    {
        get => _chatBox;
        set
        {
            _chatBox = value;
            OnPropertyChanged(nameof(ChatBox));
        }
    }

    private ICommand _highlightCommand;

    private ICommand _areaHighlightCommand;

    private ICommand _slideshowCommand;

    private RelayCommand<object> _editRequestCommand;

    private bool _isEditModel;

    private double _rowSpacing = 0;

    private double _wordSpace = 0;

    private PageEditingControlViewModel _pageEditing;

    private bool _isPageEditing;

    public PageEditingControlViewModel PageEditing
    {
        get => _pageEditing;
        set
        {
            _pageEditing = value;
            OnPropertyChanged(nameof(PageEditing));
        }
    }

    /// <summary>
    /// Entering page editing forces the Select mode. Leaving it resets the page-editing model and
    /// requests a collection to free page images.
    /// </summary>
    public bool IsPageEditing
    {
        get => _isPageEditing;
        set
        {
            _isPageEditing = value;
            PageEditing ??= new PageEditingControlViewModel();
            if (_isPageEditing)
            {
                EditModeEx = EditModeEx.Select;

                PageEditing.Loaded(PdfEditor);
                BelviLixAnalyTool.SendReportFunction("PageEditor");
            }
            else
            {
                PageEditing.Reset();
                GC.Collect();
            }

            OnPropertyChanged(nameof(IsPageEditing));
        }
    }

    public ICommand HighlightCommand => _highlightCommand ??= new RelayCommand(HighlightHandle);

    private void HighlightHandle()
    {
        var plugin = (PdfOneEditPlugin)PdfEditor.Plugins.FirstOrDefault(x => x is PdfOneEditPlugin);
        PdfEx.Ex_Highlight(PdfEditor, PageIndex, plugin.TextAreaEditTool.GetSelectedTextFSRects(), new FS_COLOR(0, 0, 255));
    }

    public ICommand AreaHighlightCommand => _areaHighlightCommand ??= new RelayCommand(AreaHighlightHandle);

    private void AreaHighlightHandle()
    {
        EditModeEx = EditModeEx.Highlight;
    }

    public ICommand SlideshowCommnad => _slideshowCommand ??= new RelayCommand(SlideshowHandle);

    private void SlideshowHandle()
    {
        BelviLixAnalyTool.SendReportFunction("Slideshow");
        FullScreenReadingWindow window = new FullScreenReadingWindow(this);
        window.ShowDialog();
    }

    public bool HasUnsavedContent { get; set; }

    /// <summary>
    /// Closing handler. It prompts only when a file is open and there are unsaved edits. Setting
    /// e.Cancle keeps the application open.
    /// </summary>
    private void OnAppClosing(AppClosingEvent e)
    {
        if (string.IsNullOrWhiteSpace(PdfFilePath))
            return;
        if (HasUnsavedContent)
        {
            e.HasShowCloseMessage = true;
            BelviLixAnalyTool.SendSafity("FileSave", "", "", "show");
            var result = HandyControl.Controls.MessageBox.Show(
                ResourceHelper.LoadString("Msg_ClosingSaveTip"),
                ResourceHelper.LoadString("Label_Tip"),
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.None);
            var status = string.Empty;
            switch (result)
            {
                case MessageBoxResult.None:
                    status = "close";

                    break;
                case MessageBoxResult.Cancel:
                    status = "cancel";

                    break;
                case MessageBoxResult.Yes:
                    status = "save";

                    break;
                case MessageBoxResult.No:
                    status = "not save";

                    break;
            }
            BelviLixAnalyTool.SendSafity("FileSave", "", status, "click");
            // A dismissed dialog (None) is treated like Cancel, so closing the message box never
            // discards edits.
            if (result == MessageBoxResult.None || result == MessageBoxResult.Cancel)
            {
                e.Cancle = true;
            }
            else if (result == MessageBoxResult.No)
            {
                ViewModelLocator.Instance.PDFEditorVM.CloseAll();
            }
            else if (result == MessageBoxResult.Yes)
            {
                // Save can return without saving, either for a non-member or on a write error. In
                // that case HasUnsavedContent stays true and the close is cancelled, so edits are
                // not lost.
                Save();
                if (HasUnsavedContent)
                {
                    e.Cancle = true;
                }
            }
        }
    }

    public RelayCommand<object> EditRequestCommand
    {
        get
        {
            return _editRequestCommand = _editRequestCommand ?? new RelayCommand<object>(OnEditRequest);
        }
    }

    private void OnEditRequest(object obj)
    {
        EditModeEx = EditModeEx.TextEdit;
    }

    public bool IsEditModel
    {
        get => _isEditModel;
        set
        {
            _isEditModel = value;
            OnPropertyChanged(nameof(IsEditModel));
            IsEditMode = value;
        }
    }

    private SolidColorBrush _selectedBackgroundColor;
    public SolidColorBrush SelectedBackgroundColor
    {
        get => _selectedBackgroundColor;
        set
        {
            _selectedBackgroundColor = value;
            OnPropertyChanged(nameof(SelectedBackgroundColor));
        }
    }

    private SolidColorBrush _selectedFontColor;
    public SolidColorBrush SelectedFontColor
    {
        get => _selectedFontColor;
        set
        {
            _selectedFontColor = value;
            OnPropertyChanged(nameof(SelectedFontColor));
        }
    }

    public double RowSpacing
    {
        get => _rowSpacing;
        set
        {
            _rowSpacing = value;
            OnPropertyChanged(nameof(RowSpacing));
        }
    }

    public double WordSpace
    {
        get => _wordSpace;
        set
        {
            _wordSpace = value;
            OnPropertyChanged(nameof(WordSpace));
        }
    }

    private RelayCommand _rotatonCommand;

    public RelayCommand RotationCommand => _rotatonCommand ??= new RelayCommand(RotationHandle);

    private void RotationHandle()
    {
        if (EditTool is TextAreaEditToolV4 textAreaEditTool)
        {
            textAreaEditTool.Rotation(90);
        }
    }

    private RelayCommand _fullScreenModeCommand;

    public RelayCommand FullScreenModeCommand => _fullScreenModeCommand ??= new RelayCommand(FullScreenMode);

    private RelayCommand _closeFullScreenModeCommand;

    public RelayCommand CloseFullScreenModeCommand => _closeFullScreenModeCommand ??= new RelayCommand(CloseFullScreenMode);

    private RelayCommand _insertShapeCommand;

    public RelayCommand InsertShapeCommand => _insertShapeCommand ??= new RelayCommand(InsertShape);

    private RelayCommand<FontSettingEnum> _fontSettingsCommand;

    public RelayCommand<FontSettingEnum> FontSettingsCommand => _fontSettingsCommand ??= new RelayCommand<FontSettingEnum>(FontSettings);

    private void FontSettings(FontSettingEnum fontSettingType)
    {
        switch (fontSettingType)
        {
            case FontSettingEnum.Bold:

                break;
            case FontSettingEnum.Italic:

                break;
            case FontSettingEnum.Underline:

                break;
            case FontSettingEnum.IncreaseFontSize:

                break;
            case FontSettingEnum.ReduceFontSize:

                break;
        }
    }

    private void InsertShape()
    {
        CommonMessageBox.Show("插入形状", CommonMessageBoxIcon.Prompt);
    }

    private Rect oldRect;

    private Style oldStyle;

    private void FullScreenMode()
    {
        BelviLixAnalyTool.SendReportFunction(ConvertType.PDFFullScreen);
        ViewModelLocator.Instance.FullScreen.IsFullScreen = true;
        Window window = System.Windows.Application.Current.MainWindow;
        oldRect = new Rect(new System.Windows.Point(window.Left, window.Top), new System.Windows.Size(window.Width, window.Height));
        oldStyle = window.Style;
        Rect screenRect = GetScreenSize(window);
        SetWindowsSize(window, screenRect);
        window.Topmost = true;
        window.Style = null;
        window.WindowStyle = WindowStyle.None;
        window.ResizeMode = ResizeMode.NoResize;
        PdfEditor.UpdateDocLayout();
    }

    private const double DpiPercent = 96.0;

    private Rect GetScreenSize(Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        System.Windows.Forms.Screen s1 = System.Windows.Forms.Screen.FromHandle(handle);

        double height = 0;
        double width = 0;
        double left = 0;
        double top = 0;
        using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(handle))
        {
            float dpiX = graphics.DpiX;
            float dpiY = graphics.DpiY;
            double factorX = dpiX / DpiPercent;
            double factorY = dpiY / DpiPercent;

            height = s1.Bounds.Height;
            width = s1.Bounds.Width;
            left = s1.Bounds.Left;
            top = s1.Bounds.Top;

            return new Rect(left, top, width, height);
        }
    }

    private void CloseFullScreenMode()
    {
        ViewModelLocator.Instance.FullScreen.IsFullScreen = false;
        Window window = System.Windows.Application.Current.MainWindow;
        window.Style = oldStyle;
        window.Topmost = false;
        window.WindowStyle = WindowStyle.SingleBorderWindow;
        window.ResizeMode = ResizeMode.CanResize;
        SetWindowsSize(window, oldRect);
        PdfEditor.UpdateDocLayout();
    }

    protected virtual IEnumerable<string> AllowedFileExtensions
    {
        get
        {
            yield return ".pdf";
            yield return ".ofd";
        }
    }

    private static void SetWindowsSize(Window main, Rect screenRect)
    {
        main.Width = screenRect.Width;
        main.Height = screenRect.Height;
        main.Left = screenRect.Left;
        main.Top = screenRect.Top;
    }

    public string PdfFilePath { get; set; }

    public bool HasPdf => DesignModeHelper.IsInDesignMode || Document != null;

    private int _pageScrollValue;

    public Action UpdateDocLayoutAction { get; set; }

    private PdfDocument _document;

    public PdfDocument Document
    {
        get { return _document; }
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
            OnPropertyChanged(nameof(HasPdf));
            if (value != null)
            {
                LoadPdfPageThumbnailList();
            }
            PageRotateCommand.NotifyCanExecuteChanged();
            NextPageCommand.NotifyCanExecuteChanged();
            PreviousPageCommand.NotifyCanExecuteChanged();
            SaveFileCommand.NotifyCanExecuteChanged();
            SaveAsFileCommand.NotifyCanExecuteChanged();
            PrintCommand.NotifyCanExecuteChanged();

            if (!HasPdf)
            {
                IsEditMode = false;
            }

            InitPDFCatalogueDataContext();
            InitPDFAnnotationContextData();
        }
    }

    public bool IsFullScreenMode { get; set; }

    private int _pageIndex;

    /// <summary>
    /// Clamps the index into [0, PageCount−1]. With no pages it is forced to −1. Example: PageCount
    /// 5 and value 9 gives 4; PageCount 0 gives −1.
    /// </summary>
    public int PageIndex
    {
        get { return _pageIndex; }
        set
        {
            _pageIndex = value;
            if (_pageIndex < 0)
            {
                _pageIndex = 0;
            }
            if (PageCount == 0)
            {
                _pageIndex = -1;
            }
            else if (_pageIndex > PageCount - 1)
            {
                _pageIndex = PageCount - 1;
            }
            OnPropertyChanged(nameof(PageIndex));
            OnPropertyChanged(nameof(PageIndexWithScroll));
            OnPropertyChanged(nameof(PageSizeString));

            PreviousPageCommand.NotifyCanExecuteChanged();
            NextPageCommand.NotifyCanExecuteChanged();

            // The thumbnail lookup uses the requested value, not the clamped one. An out-of-range
            // request therefore selects no thumbnail.
            SelectedThumbnailItem = PdfPageThumbnailList.FirstOrDefault(p => p.PageIndex == value);
        }
    }

    /// <summary>
    /// The same index as PageIndex, but setting it also scrolls the editor. Re-setting the current
    /// value does nothing, so no scroll happens.
    /// </summary>
    public int PageIndexWithScroll
    {
        get => PageIndex;
        set
        {
            if (PageIndex == value)
                return;
            PageIndex = value;
            try
            {
                // The scroll callback is supplied by the view. Any exception from it is swallowed
                // so a page change never fails because of layout state.
                ScrollToPageAction?.Invoke();
            }
            catch
            {
            }
        }
    }

    private int _pageCount;

    /// <summary>
    /// Negative counts become 0. Shrinking the count pulls PageIndex back inside the range: count 3
    /// with index 5 gives index 2.
    /// </summary>
    public int PageCount
    {
        get { return _pageCount; }
        set
        {
            _pageCount = value;
            if (_pageCount < 0)
            {
                _pageCount = 0;
            }
            if (_pageCount == 0)
            {
                PageIndex = -1;
            }
            else if (PageIndex >= _pageCount)
            {
                PageIndex = PageCount - 1;
            }
            OnPropertyChanged(nameof(PageCount));

            PreviousPageCommand.NotifyCanExecuteChanged();
            NextPageCommand.NotifyCanExecuteChanged();
        }
    }

    private void Pages_CurrentPageChanged(object sender, EventArgs e)
    {
        PageIndex = Document.Pages.CurrentIndex;
    }

    private LeftSideBarType _leftSideBar;

    public LeftSideBarType LeftSideBar
    {
        get => _leftSideBar;
        set
        {
            _leftSideBar = value;
            OnPropertyChanged(nameof(LeftSideBar));
        }
    }



    #region 批注

    public PDFAnnotationContextData PDFAnnotationContextData { get; set; }

    private void InitPDFAnnotationContextData()
    {
        PDFAnnotationContextData.UpdateAnnotCaches(Document);
    }
    #endregion

    #region 目录

    public PDFCatalogueDataContext PDFCatalogueDataContext { get; set; }

    /// <summary>
    /// 滚动到定位点的行为
    /// </summary>
    public Action ScrollToPointAction { get; set; }

    /// <summary>
    /// 滚动到定位点的行为的相关说明
    /// <param>1.<paramref name="int"/>：定位点PageIndex</param>
    /// <param>2.<paramref name="FS_POINTF"/>：定位点，<see cref="FS_POINTF" />.x、<see cref="FS_POINTF" />.y范围是0~1</param>
    /// </summary>
    public object[] ScrollToPointActionParameters
    {
        get
        {
            var bookmark = PDFCatalogueDataContext.SelectedItem?.DataItem as PdfBookmark;
            if (bookmark is not null)
            {
                return new object[]
                {
                    bookmark.Destination.PageIndex,
                    new FS_POINTF(0f,bookmark.Destination.Top??0f)
                };
            }
            else
            {
                return new object[]
                {
                    0,
                    new FS_POINTF(0f,0f)
                };
            }
        }
    }

    private void InitPDFCatalogueDataContext()
    {
        PDFCatalogueDataContext.PropertyChanged -= PDFCatalogueDataContext_PropertyChanged;
        PDFCatalogueDataContext.PropertyChanged += PDFCatalogueDataContext_PropertyChanged;

        PDFCatalogueDataContext.PDFCatalogueItemCollection.Clear();
        if (Document == null || Document.Bookmarks == null || Document.Bookmarks.Count == 0)
        {
            return;
        }
        foreach (var bookmark in Document.Bookmarks)
        {
            PDFCatalogueDataContext.PDFCatalogueItemCollection.Add(createPDFCatalogueItem(bookmark));
        }

        PDFCatalogueItem createPDFCatalogueItem(PdfBookmark bookmark)
        {
            PDFCatalogueItem item = new PDFCatalogueItem()
            {
                Title = bookmark.Title,
                DataItem = bookmark
            };
            if (bookmark.Childs is not null && bookmark.Childs.Count > 0)
            {
                item.Children = new ObservableCollection<PDFCatalogueItem>();
                foreach (var child in bookmark.Childs)
                {
                    item.Children.Add(createPDFCatalogueItem(child));
                }
            }
            return item;
        }
    }

    private void PDFCatalogueDataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(PDFCatalogueDataContext.SelectedItem))
        {
            try
            {
                OnPropertyChanged(nameof(ScrollToPointActionParameters));
                ScrollToPointAction?.Invoke();
            }
            catch
            {
            }
        }
    }
    #endregion

    #region 缩略图

    public ObservableCollection<ImageItem> PdfPageThumbnailList { get; } = new ObservableCollection<ImageItem>();

    private ImageItem _selectedThumbnailItem;

    public ImageItem SelectedThumbnailItem
    {
        get => _selectedThumbnailItem;
        set
        {
            _selectedThumbnailItem = value;
            OnPropertyChanged(nameof(SelectedThumbnailItem));
            OnPropertyChanged(nameof(SelectedThumbnailItemWithScroll));
        }
    }

    public ImageItem SelectedThumbnailItemWithScroll
    {
        get => SelectedThumbnailItem;
        set
        {
            SelectedThumbnailItem = value;
            if (SelectedThumbnailItem != null)
            {
                PageIndexWithScroll = SelectedThumbnailItem.PageIndex;
            }
        }
    }

    public class ImageItem : ObservableObject, IDisposable
    {
        public const int THUMBNAIL_MAX_WIDTH = 128;

        private BitmapFrame _thumbnailImage;

        public ImageItem(PdfPage page)
        {
            Page = page;
            OriginalRotation = page.Rotation;
        }

        public PdfPage Page { get; }

        public int PageIndex => Page?.PageIndex ?? -1;

        public PageRotate OriginalRotation { get; }

        public int ThumbnailMaxWidth => THUMBNAIL_MAX_WIDTH;

        /// <summary>
        /// Thumbnails fit a 128-unit box. Upright pages (0/180) are 128 wide and scaled in height.
        /// Pages turned 90/270 are 128 high and scaled in width. Unknown sizes fall back to 128.
        /// </summary>
        public int ThumbnailWidth
        {
            get
            {
                if (Angle == 0 || Angle == 180)
                {
                    return THUMBNAIL_MAX_WIDTH;
                }

                GetPageActualSize(out int pageWidth, out int pageHeight);
                if (pageWidth == 0 || pageHeight == 0)
                {
                    return THUMBNAIL_MAX_WIDTH;
                }

                return pageHeight * ThumbnailHeight / pageWidth;
            }
        }

        public int ThumbnailHeight
        {
            get
            {
                if (Angle == 0 || Angle == 180)
                {
                    GetPageActualSize(out int pageWidth, out int pageHeight);
                    if (pageWidth == 0 || pageHeight == 0)
                    {
                        return THUMBNAIL_MAX_WIDTH;
                    }

                    // Integer arithmetic. Example: a 612×792 page gives 792 × 128 / 612 = 165
                    // high.
                    return pageHeight * ThumbnailWidth / pageWidth;
                }

                return THUMBNAIL_MAX_WIDTH;
            }
        }

        /// <summary>
        /// Rendered once and cached. The lock double-checks so two threads asking at once render
        /// only one bitmap. On a render failure the cache stays null and the next read tries again.
        /// </summary>
        public BitmapFrame ThumbnailSource
        {
            get
            {
                if (_thumbnailImage != null)
                {
                    return _thumbnailImage;
                }
                lock (this)
                {
                    if (_thumbnailImage != null)
                    {
                        return _thumbnailImage;
                    }
                    try
                    {
                        _thumbnailImage = Page.GetThumbnailBitmapSource(ThumbnailWidth, ThumbnailHeight);
                        // The page is released after rendering. Only the bitmap is kept, so
                        // thumbnails of large documents do not hold every page open.
                        Page.Dispose();
                    }
                    catch
                    {

                    }
                    GC.Collect();
                }
                return _thumbnailImage;
            }
        }

        public double Angle { get; private set; }

        private double PageRotateToAngle(PageRotate rotate)
        {
            switch (rotate)
            {
                case PDFConverter.Pdf.Enums.PageRotate.Normal:
                    return 0;
                case PDFConverter.Pdf.Enums.PageRotate.Rotate90:
                    return 90;
                case PDFConverter.Pdf.Enums.PageRotate.Rotate180:
                    return 180;
                case PDFConverter.Pdf.Enums.PageRotate.Rotate270:
                    return 270;
                default:
                    return 0;
            }
        }

        internal void OnPropertyChanged(string name)
        {
            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Rotation change relative to how the page was first loaded, in degrees. A negative
        /// difference is lifted into range: 90 − 270 = −180 becomes 180.
        /// </summary>
        private double GetChangedAngle(PageRotate rotate, PageRotate originalRotate)
        {
            double angle = PageRotateToAngle(rotate) - PageRotateToAngle(originalRotate);
            for (; angle < 0; angle += 360)
            {
            }
            for (; Angle >= 360; angle -= 360)
            {
            }
            return angle;
        }

        /// <summary>
        /// Size in whole units, with width and height swapped when the page has been turned by 90
        /// or 270. Any failure reports 0×0, which callers treat as "use the default size".
        /// </summary>
        private void GetPageActualSize(out int width, out int height)
        {
            try
            {
                width = (int)Page.Width;
                height = (int)Page.Height;

                double angle = GetChangedAngle(Page.Rotation, Page.OriginalRotation);

                if (angle == 90 || angle == 270)
                {
                    width = (int)Page.Height;
                    height = (int)Page.Width;
                }
                Page.Dispose();
            }
            catch
            {
                width = 0; height = 0;
            }
        }

        public void UpdateAngle()
        {
            Angle = GetChangedAngle(Page.Rotation, OriginalRotation);

            OnPropertyChanged(nameof(ThumbnailHeight));
            OnPropertyChanged(nameof(ThumbnailWidth));
            OnPropertyChanged(nameof(Angle));

            Page.Dispose();
        }

        private bool _showAddPagePopup;

        public bool ShowAddPagePopup
        {
            get => _showAddPagePopup;
            set
            {
                if (_showAddPagePopup == value)
                {
                    return;
                }
                _showAddPagePopup = value;
                OnPropertyChanged(nameof(ShowAddPagePopup));
            }
        }

        /// <summary>
        /// Clears the cached bitmap and notifies, so the next binding read renders the page again.
        /// </summary>
        public void UpdateThumbnailImage()
        {
            ShowAddPagePopup = false;
            _thumbnailImage = null;
            OnPropertyChanged(nameof(ThumbnailSource));
        }

        public void Dispose()
        {
            _thumbnailImage = null;
        }
    }

    /// <summary>
    /// Rebuilds one thumbnail item per page, in page order, so item i matches page i. Index-based
    /// code such as PdfPageThumbnailList[index] relies on this.
    /// </summary>
    private void LoadPdfPageThumbnailList()
    {
        try
        {
            ClearThumbnailList();
            if (Document != null)
            {
                for (int i = 0; i < Document.Pages.Count; i++)
                {
                    PdfPageThumbnailList.Add(new ImageItem(Document.Pages[i]));
                }
            }
            OnPropertyChanged(nameof(PdfPageThumbnailList));

            SelectedThumbnailItem = PdfPageThumbnailList.FirstOrDefault(p => p.PageIndex == PageIndex);
        }
        catch
        {
        }
    }
    #endregion

    public void Drop(DragEventArgs e)
    {
        string[] FileList = (string[])e.Data.GetData(DataFormats.FileDrop);
        UACDragDropAddFile(FileList);
    }

    private PdfEditor PdfEditor { get; set; }

    private RelayCommand<PdfEditor> _loadedCommand;

    public RelayCommand<PdfEditor> LoadedCommand => _loadedCommand ??= new RelayCommand<PdfEditor>(Loaded);

    /// <summary>
    /// The editor is wired up only the first time. A later Loaded, such as the tab being shown
    /// again, skips the subscriptions but still refreshes the chat, page editing and background
    /// state.
    /// </summary>
    private void Loaded(PdfEditor editor)
    {
        if (PdfEditor == null)
        {
            PdfEditor = editor;
            PdfEditor.CustomEvent += PdfEditor_CustomEvent;
            PdfEditor.PagesDeleted += PdfEditor_PagesDeleted;
            PdfEditor.UpdateDocLayout();

            BackToLatestPage();

            PDFAnnotationContextData.PdfEditor = editor;

            var searchPlugin = PdfEditor.Plugins.Where(x => x is NewSearchTextPlugin).FirstOrDefault() as NewSearchTextPlugin;
            var replacePlugin = PdfEditor.Plugins.Where(x => x is ReplaceTextPlugin).FirstOrDefault() as ReplaceTextPlugin;
            if (searchPlugin is not null)
                searchPlugin.SetViewModel(this);
            if (replacePlugin is not null)
                replacePlugin.SetViewModel(this);

            FindAndReplace = new FindAndReplaceViewModel();
            FindAndReplace.SetPDFEditor(this);
            FindAndReplace.SetSearchPlugin(searchPlugin, replacePlugin);

            CurrentSelectBursh = new SolidColorBrush(Colors.Red);
        }
        ConvertFloatWidget.SetPDFPath(this);
        ChatBox = new ChatBoxViewModel();
        ChatBox.File = PdfFilePath;

        PageEditing = new PageEditingControlViewModel();

        InitBackgrounds();

        // The AI assistant appears only for users in group "b" of this A/B test.
        var role = AppManager.Current.ABTest.GetRole("ABAiAssistant");
        ShowAiAssistant = role.Equals("b");
    }

    private void PdfEditor_PagesDeleted(object sender, PagesDeletedEventArgs e)
    {
        TextAreaEditTool.OnPagesDeleted(e);
        TextEditTool.OnPagesDeleted(e);
    }

    private void PdfEditor_CustomEvent(object sender, CustomEventArgs e)
    {
        if (e.EventName == "PageEditChanged")
        {
            TextAreaEditTool.ClearPageTextAreasCache(true);
            TextAreaEditTool.UpdatePageTextAreasCache();
            LoadPdfPageThumbnailList();
        }
    }

    private RelayCommand _scrollCommand;

    public RelayCommand ScrollCommand => _scrollCommand ??= new RelayCommand(Scroll);

    private void Scroll()
    {
        if (PdfEditor == null)
        {
            return;
        }
        // Stored as fractions of the extent so they stay valid across zoom changes.
        VerticalOffsetPercentage = PdfEditor.VerticalOffset / PdfEditor.ExtentHeight;
        HorizontalOffsetPercentage = PdfEditor.HorizontalOffset / PdfEditor.ExtentWidth;
    }

    private RelayCommand _insertBlankPageCommand;

    public RelayCommand InsertBlankPageCommand => _insertBlankPageCommand ??= new RelayCommand(InsertBlankPgae);

    private void InsertBlankPgae()
    {
        BelviLixAnalyTool.SendReportFunction("InsertBlankPgae");
        if (PdfEditor == null)
        {
            return;
        }
        InsertPage(PageIndex, true);
    }

    private RelayCommand _toolbarDeletePageCommand;

    public RelayCommand ToolBarDeletePageCommand => _toolbarDeletePageCommand ??= new RelayCommand(DeletePage);

    private void DeletePage()
    {
        BelviLixAnalyTool.SendReportFunction("DeletePage");
        if (PdfEditor == null)
        {
            return;
        }
        DeletePage(PageIndex);
    }

    private RelayCommand<bool> _rotateAllPages90Command;

    private RelayCommand<bool> _rotatePage90Command;

    private ViewModes oldViewModes;

    private readonly Action r_doevents;

    public RelayCommand<bool> RotateAllPages90Command => _rotateAllPages90Command ??= new RelayCommand<bool>(RotateAllPages90);
    public RelayCommand<bool> RotatePage90Command => _rotatePage90Command ??= new RelayCommand<bool>(RotatePage90);

    /// <summary>
    /// The rotation is queued back onto the UI thread from a worker. Pending UI work is flushed
    /// first (DoEvents) so the click finishes rendering before the rotation runs.
    /// </summary>
    private void RotatePage90(bool clockwise = true)
    {
        BelviLixAnalyTool.SendReportFunction("RotatePage");
        DoEvents();
        Task.Factory.StartNew(() =>
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                PageRotate(clockwise);
            });
        });
        PageIndexWithScroll = PageIndex;
    }

    /// <summary>
    /// 执行界面更新
    /// </summary>
    private void DoEvents()
    {
        Application.Current.Dispatcher.Invoke(r_doevents, DispatcherPriority.Background);
    }
    /// <summary>
    /// Each page gets its own queued rotation transaction, so the whole operation is undone one
    /// page at a time. The index goes in as task state so every callback sees its own value.
    /// </summary>
    private void RotateAllPages90(bool clockwise = true)
    {
        BelviLixAnalyTool.SendReportFunction("RotateAllPage");

        for (int i = 0; i < PageCount; i++)
        {
            DoEvents();
            Task.Factory.StartNew((obj) =>
            {
                int index = (int)obj;
                App.Current.Dispatcher.Invoke(() =>
                {
                    PushTransactionAction?.Invoke(new RotatePagesTransaction(new int[] { index }, GetRotate(index, clockwise)));
                    UpdateDocLayoutAction?.Invoke();
                    PdfPageThumbnailList[index].UpdateAngle();
                });
            }, i);
        }

        PageIndexWithScroll = PageIndex;
    }

    private ICommand _continuousViewModelCommand;

    public ICommand ContinuousViewModelCommand => _continuousViewModelCommand ??= new RelayCommand(ContinuousViewModel);

    private void ContinuousViewModel()
    {
        ViewMode = ViewModes.SingleContinuous;
    }

    private ICommand _discontinuousViewModelCommand;

    public ICommand DiscontinuousViewModelCommand => _discontinuousViewModelCommand ??= new RelayCommand(DiscontinuousViewModel);

    private void DiscontinuousViewModel()
    {
        ViewMode = ViewModes.Single;
    }

    private Lines _lines;

    public Lines LinesType
    {
        get => _lines;
        set
        {
            _lines = value;
            OnPropertyChanged(nameof(LinesType));

            BelviLixAnalyTool.SendReportFunction(value.ToString());
        }
    }

    private ICommand _underlineTextCommand;
    private ICommand _showSignatureWindowCommand;

    public ICommand UnderlineTextCommand => _underlineTextCommand ??= new RelayCommand<SolidColorBrush>(UnderlineText);

    private void UnderlineText(SolidColorBrush brush)
    {
        TextAreaEditToolV4 textAreaEditTool = null;
        var v4 = EditTool as TextAndImageEditTool;
        if (v4 is not null)
        {
            textAreaEditTool = v4;
        }
        else if (EditTool is null)
        {
            var plugin = (PdfOneEditPlugin)PdfEditor.Plugins.FirstOrDefault(x => x is PdfOneEditPlugin);
            textAreaEditTool = plugin.TextAreaEditTool;
        }
        else
        {
            return;
        }
        try
        {
            var fsrects = textAreaEditTool.GetSelectedTextHighlightFSRects();
            switch (LinesType)
            {
                case Lines.Underline:
                    PdfEx.Ex_Underline(PdfEditor, PageIndex, fsrects, new FS_COLOR(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                    break;
                case Lines.Strikeout:
                    PdfEx.Ex_Strikeout(PdfEditor, PageIndex, fsrects, new FS_COLOR(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                    break;
                case Lines.Squiggly:
                    PdfEx.Ex_Squiggly(PdfEditor, PageIndex, fsrects, new FS_COLOR(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                    break;
            }
        }
        catch
        {
        }
    }

    private RelayCommand _openFileCommand;

    public RelayCommand OpenFileCommand => _openFileCommand ??= new RelayCommand(OpenFile);

    public void OpenFile()
    {
        GlobalConfig.GlobalConfig.TemporaryVariableConfig.IsUsingFeatures = true;
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = "pdf&ofd&caj(*.pdf,*.ofd,*.caj) | *.pdf; *.ofd; *.caj";
        bool? result = dialog.ShowDialog();
        if (!result.GetValueOrDefault()) return;
        // If the chosen file is already open in a tab, that tab is selected instead of opening it
        // a second time.
        var pageModel = ViewModelLocator.Instance.PDFEditorVM.EditorPageList.FirstOrDefault(x => !x.IsHomePage && x.FilePath is not null && x.FilePath.Equals(dialog.FileName));
        if (pageModel is not null)
        {
            ViewModelLocator.Instance.PDFEditorVM.SelectEditorItem = pageModel;
            return;
        }

        OpenFile(dialog.FileName);
    }

    public void OpenFile(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return;
        PdfFilePath = fileName;
        switch (Path.GetExtension(fileName).ToLower())
        {
            case ".pdf":
                OpenPdfFile(fileName);
                break;

            case ".ofd":
                {
                    // An .ofd file is checked for OFD content before it is handed to the
                    // converter, so a renamed file gets a message instead.
                    if (OFDHelp.IsOFD(new FileInfo(fileName)))
                    {
                        OpenOfdFile(fileName);
                    }
                    else
                    {
                        CommonMessageBox.Show($"文件\"{fileName}\"不是一个有效的OFD文件", CommonMessageBoxIcon.Prompt);
                        return;
                    }
                }
                break;
            case ".caj":
                OpenCajFile(fileName);
                break;
        }

        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "1");
    }

    private void OpenOfdFile(string fileName)
    {
        ViewModelLocator.Instance.ProgressVM.ProcessOpenFileCmd.Execute(fileName);
    }

    private void OpenCajFile(string fileName)
    {
        ViewModelLocator.Instance.ProgressCajVM.ProcessOpenFileCmd.Execute(fileName);
    }

    private void OpenPdfFile(string fileName)
    {
        CloseFile();
        PdfFilePath = fileName;
        Document = TryOpenPdfFile(fileName);

        if (Document is not null)
        {
            ViewModelLocator.Instance.HomePageVM.AddRecentlyOpenedFile(PdfFilePath, Document);

            Document.Pages.CurrentPageChanged += Pages_CurrentPageChanged;
            PageCount = Document.Pages.Count;
            PageIndex = Document.Pages.CurrentIndex;
        }
    }

    /// <summary>
    /// On a password error a dialog asks for the password. Returning false from the delegate keeps
    /// the dialog open after a wrong password. If the user gives up, the result is null.
    /// </summary>
    private PdfDocument TryOpenPdfFile(string fileName)
    {
        bool errorPassword;
        PdfDocument pdfDoc = null;
        if (TryOpenPdfFile(fileName, null, out pdfDoc, out errorPassword))
        {
            return pdfDoc;
        }
        else if (errorPassword)
        {
            new PasswordInputWindow()
            {
                DataContext = new ViewModel.PasswordInputViewModel()
                {
                    FileInfo = new FileInfo(fileName),
                    SureDelegate = (FileInfo fileInfo, string password) =>
                    {
                        if (!TryOpenPdfFile(fileInfo.FullName, password, out pdfDoc, out errorPassword))
                        {
                            if (errorPassword)
                            {
                                HandyControl.Controls.MessageBox.Error(PDFConverter.Helper.ResourceHelper.LoadString("Msg_Password"), PDFConverter.Helper.ResourceHelper.LoadString("Label_Error"));
                                return false;
                            }
                            HandyControl.Controls.MessageBox.Error(PDFConverter.Helper.ResourceHelper.LoadString("OpenFile_Error", fileName), PDFConverter.Helper.ResourceHelper.LoadString("Label_Error"));
                        }
                        return true;
                    }
                },
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }
        else
        {
            HandyControl.Controls.MessageBox.Error(PDFConverter.Helper.ResourceHelper.LoadString("OpenFile_Error", fileName), PDFConverter.Helper.ResourceHelper.LoadString("Label_Error"));
        }
        return pdfDoc;
    }

    private bool TryOpenPdfFile(string fileName, string password, out PdfDocument pdfDoc, out bool errorPassword)
    {
        pdfDoc = null;
        errorPassword = false;
        BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Begin");
        try
        {
            PdfForms forms = new PdfForms();
            // Shared read and delete access let other processes read, and even delete, the file
            // while it stays open for loading.
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
            pdfDoc = PdfDocument.Load(fs, forms, password, false);
            return true;
        }
        catch (InvalidPasswordException)
        {
            errorPassword = true;
            return false;
        }
        catch
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Failed");
            return false;
        }
    }

    /// <summary>
    /// Order matters. Font analytics and the registry position are read while the editor and
    /// document are still live. Only then is the document detached, unsubscribed and disposed.
    /// </summary>
    public void CloseFile()
    {
        try
        {
            SendFontAnalysis();

            if (ChatBox is not null)
                ChatBox.UnRegistEvent();

            if (FindAndReplace is not null)
                FindAndReplace.Reset();

            PageEditing?.Reset();
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");

            HasUnsavedContent = false;

            if (Document != null)
            {
                try
                {
                    using var regKey = Registry.CurrentUser.OpenSubKey("Software", true);
                    using var regkeyMPC = regKey?.CreateSubKey("TalreToPdfConvert");
                    using var regKey0 = regkeyMPC?.CreateSubKey("documentLatestPage");
                    using var regKey1 = regkeyMPC?.CreateSubKey("documentOffset");
                    // Remembers the last page and scroll position per file path under HKCU.
                    // BackToLatestPage reads these keys back on the next open.
                    regKey0?.SetValue(PdfFilePath, PageIndexWithScroll.ToString(), RegistryValueKind.String);
                    if (PdfEditor != null)
                    {
                        // Offsets are stored as fractions of the scroll extent so they survive a
                        // different zoom. Example: offset 1500 in an extent of 6000 is stored as
                        // 0.25.
                        double verticalPercentage = PdfEditor.VerticalOffset / PdfEditor.ExtentHeight;
                        double horizontalPercentage = PdfEditor.HorizontalOffset / PdfEditor.ExtentWidth;
                        var obj = new
                        {
                            VerticalOffset = verticalPercentage,
                            HorizontalOffset = horizontalPercentage
                        };
                        regKey1?.SetValue(PdfFilePath, JsonConvert.SerializeObject(obj), RegistryValueKind.String);
                    }
                }
                catch (Exception)
                {

                }
                PdfFilePath = string.Empty;
                var doc = Document;
                // Document is set to null before the old one is disposed. Bindings and commands
                // then see no document while it is being torn down.
                Document = null;
                doc.Pages.CurrentPageChanged -= Pages_CurrentPageChanged;
                try
                {
                    doc.Dispose();
                }
                catch
                {
                }
                PageCount = 0;
                PageIndex = -1;
            }
            ClearThumbnailList();
            PdfEditor?.ClearRenderBuffer();
        }
        catch
        {
        }
    }

    private void ClearThumbnailList()
    {
        foreach (var item in PdfPageThumbnailList.ToArray())
        {
            item.Dispose();
        }

        PdfPageThumbnailList.Clear();
        SelectedThumbnailItem = null;
    }

    /// <summary>
    /// Detaches every callback the view handed in and resets each edit tool. Each reset is guarded
    /// so one failing tool does not stop the rest.
    /// </summary>
    private void ReleasePdfEditorReferences()
    {
        if (PdfEditor != null)
        {
            try
            {
                PdfEditor.CustomEvent -= PdfEditor_CustomEvent;
                PdfEditor.PagesDeleted -= PdfEditor_PagesDeleted;
                PdfEditor.Document = null;
                PdfEditor.EditTool = null;
                foreach (var plugin in PdfEditor.Plugins)
                {
                    plugin?.Reset();
                    if (plugin is NewSearchTextPlugin search)
                        search.ClearViewModel();
                    if (plugin is ReplaceTextPlugin replace)
                        replace.ClearViewModel();
                }
                PdfEditor.ClearRenderBuffer();
            }
            catch
            {
            }
        }

        PDFAnnotationContextData?.Clear();
        ConvertFloatWidget?.ClearPDFPath(this);
        ScrollToPointAction = null;
        ScrollToPageAction = null;
        UpdateDocLayoutAction = null;
        UndoAction = null;
        RedoAction = null;
        PdfEditorFocusAction = null;
        PushTransactionAction = null;

        try { HighlightEditTool.Reset(); } catch { }
        try { LineDrawEditTool.Reset(); } catch { }
        try { TextEditTool.Reset(); } catch { }
        try { TextAreaEditTool.Reset(); } catch { }
        try { CircleDrawEditTool.Reset(); } catch { }
        try { SquareDrawEditTool.Reset(); } catch { }
        try { InkDrawEditTool.Reset(); } catch { }
        try { AddTextAnnotationEditTool.Reset(); } catch { }
        try { EraserEditTool.Reset(); } catch { }
        try { ImageEditTool.Reset(); } catch { }
        try { SelectionEditTool?.Reset(); } catch { }
        PdfEditor = null;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Standard dispose pattern. The finalizer passes false and only sets the flag. Event unhooking
    /// and editor cleanup run only on an explicit Dispose. A second call does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;
        _disposed = true;

        if (!disposing)
            return;

        XEventBus<AppClosingEvent>.Global.Off(this.OnAppClosing);
        TextAreaEditTool.CaretPosChanged -= TextAreaEditTool_CaretPosChanged;
        ChatBox?.UnRegistEvent();
        ChatBox = null;
        FindAndReplace?.Dispose();
        FindAndReplace = null;
        PageEditing?.Dispose();
        PageEditing = null;
        // The file is closed before editor references are released. CloseFile still reads
        // PdfEditor for the scroll position.
        CloseFile();
        ReleasePdfEditorReferences();
    }

    /// <summary>
    /// Reports up to about 200 characters of comma-joined font names. Adding stops at the first
    /// name that would pass that length.
    /// </summary>
    private void SendFontAnalysis()
    {
        try
        {
            if (PdfEditor != null)
            {
                var plugin = PdfEditor.Plugins.FirstOrDefault(x => x is PdfOneEditPlugin) as PdfOneEditPlugin;
                if (plugin is not null)
                {
                    var fontFamilies = plugin.GetFontFamilys();
                    var builder = new StringBuilder();
                    foreach (var fontFamily in fontFamilies)
                    {
                        if (builder.Length + fontFamily.Length > 200)
                        {
                            break;
                        }
                        if (fontFamilies.First() != fontFamily)
                        {
                            builder.Append(",");
                        }
                        builder.Append(fontFamily);
                    }
                    BelviLixAnalysisManager.TrackCustomEventReport("PDFFont", string.Empty, string.Empty, string.Empty, builder.ToString());
                }
            }
        }
        catch
        {
        }
    }

    #region 支持UAC拖放

    public void RightKeyMethod()
    {
        if (App.AssociateFiles?.Length > 0)
        {
            string file = App.AssociateFiles[0];
            OpenFile(file);
            App.ClearExeAction();
        }
    }

    public void OpenFileMethod(RelayCommandArg commandArg)
    {
        try
        {
            var hasTmpPath = commandArg.Paremeters.TryGetValue("kFilePath", out var tmpPath);
            var hasNeedVIP = commandArg.Paremeters.TryGetValue("kNeedVIP", out var needVIP);
            if (hasTmpPath && hasNeedVIP)
            {
                string filePath = tmpPath as string;
                if (filePath != null)
                {
                    if (needVIP is bool)
                    {
                        App.ClearExeAction();
                        OpenFile(filePath);
                        if (commandArg.Paremeters.TryGetValue("kFinishAction", out var finishAction))
                        {
                            if (finishAction is Action action)
                            {
                                action?.Invoke();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            BelviLixAnalysisManager.ReportException(e);
            HandyControl.Controls.MessageBox.Error(PDFConverter.Helper.ResourceHelper.LoadString("OpenPDF_Error"), PDFConverter.Helper.ResourceHelper.LoadString("Label_Error"));
        }
    }

    private RelayCommand<DragEventArgs> _dragEnterCommand;

    private RelayCommand<DragEventArgs> _dropCommand;

    public RelayCommand<DragEventArgs> DragEnterCommand => _dragEnterCommand ??= new RelayCommand<DragEventArgs>(DragEnter);

    public RelayCommand<DragEventArgs> DropCommand => _dropCommand ??= new RelayCommand<DragEventArgs>(Drop);

    #region UAC拖放重写

    /// <summary>
    /// 拖放添加文件封装方法，支持非窗口添加
    /// </summary>
    /// <param name="dropFilePaths"></param>
    public void UACDragDropAddFile(string[] dropFilePaths)
    {
        if (dropFilePaths == null || dropFilePaths.Length == 0)
        {
            return;
        }
        BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Begin");
        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "1");
        // Only the first dropped path with an allowed extension (.pdf or .ofd, any case) is
        // opened. The others are ignored.
        var filePath = dropFilePaths.Where(p => p != null).FirstOrDefault(x => AllowedFileExtensions.Any(p => string.Compare(Path.GetExtension(x), p, true) == 0));
        if (filePath == null)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");
            return;
        }
        ViewModelLocator.Instance.PDFEditorVM.OpenFile(filePath);
    }

    public void DragEnter(DragEventArgs e)
    {
        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "1");
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
            e.Effects = DragDropEffects.Link;
        else
            e.Effects = DragDropEffects.None;
    }
    #endregion
    #endregion

    private RelayCommand _saveFileCommand;

    public RelayCommand SaveFileCommand => _saveFileCommand ??= new RelayCommand(DoSave);

    private RelayCommand _saveAsFileCommand;

    public RelayCommand SaveAsFileCommand => _saveAsFileCommand ??= new RelayCommand(DoSaveAs);

    public bool SaveAs()
    {
        if (!HasPdf)
        {
            return false;
        }
        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "2");
        string limitEvent = "PDF_Edit";
        if (!SettingConfig.Instance.IsVip())
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");
            LimitToastHelp.ShowLimitToastAsync(limitEvent, ConvertType.PDFEdit);
            return false;
        }

        SaveFileDialog dialog = new SaveFileDialog();
        dialog.Filter = "PDF(*.pdf)|*.pdf";
        dialog.FileName = Path.GetFileName(PdfFilePath);
        bool? result = dialog.ShowDialog();
        if (!result.GetValueOrDefault())
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Save", "Cancel");
            return false;
        }

        BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Save", "Begin");

        if (!SaveDocument(dialog.FileName))
        {
            return false;
        }

        PdfFilePath = dialog.FileName;
        UpdateCurrentEditorPagePath(PdfFilePath);
        ViewModelLocator.Instance.HomePageVM.AddRecentlyOpenedFile(PdfFilePath, Document);
        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "3");
        return true;
    }

    public bool Save()
    {
        if (!HasPdf)
            return false;
        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "2");
        string limitEvent = "PDF_Edit";
        if (!SettingConfig.Instance.IsVip())
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");
            LimitToastHelp.ShowLimitToastAsync(limitEvent, ConvertType.PDFEdit);
            return false;
        }

        BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Save", "Begin");

        if (!SaveDocument(PdfFilePath))
        {
            return false;
        }
        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "3");
        return true;
    }

    /// <summary>
    /// Writes to a hidden temporary file in the destination folder first, then swaps it in. The
    /// open source file is only touched once a complete, non-empty output exists. The same-folder
    /// temporary keeps the Replace or Move on one volume.
    /// </summary>
    private bool SaveDocument(string destinationPath)
    {
        string temporarySavePath = null;
        string backupPath = null;
        try
        {
            string fullDestinationPath = Path.GetFullPath(destinationPath);
            string directoryPath = Path.GetDirectoryName(fullDestinationPath);
            string token = Guid.NewGuid().ToString("N");
            // Example: saving "a.pdf" gives ".a.pdf.<32 hex chars>.tmp". The leading dot and the
            // unique token keep repeated or parallel saves from colliding.
            string temporaryFileName = "." + Path.GetFileName(fullDestinationPath) + "." + token + ".tmp";
            temporarySavePath = Path.Combine(directoryPath, temporaryFileName);

            Document.Creator = "PDFConverter";
            Document.Producer = "PDFConverter";
            // The current page object is released before saving so the document is written from
            // its page data rather than from a page still held open for display.
            Document.Pages.CurrentPage.Dispose();
            Document.Save(temporarySavePath, SaveFlags.NO_INCREMENTAL | SaveFlags.INCREMENTAL | SaveFlags.REMOVE_SECURITY);

            // A missing or zero-length output counts as a failure. The throw sends it through the
            // common error path, so the existing file is never replaced by an empty one.
            if (!File.Exists(temporarySavePath) || new FileInfo(temporarySavePath).Length <= 0)
            {
                throw new IOException("PDF temporary output is invalid.");
            }

            if (File.Exists(fullDestinationPath))
            {
                string backupFileName = "." + Path.GetFileName(fullDestinationPath) + "." + token + ".bak";
                backupPath = Path.Combine(directoryPath, backupFileName);
                // When the target exists, File.Replace swaps in the new content and keeps the old
                // file as a backup in the same step. The backup is deleted in the finally block
                // once the swap is done.
                File.Replace(temporarySavePath, fullDestinationPath, backupPath, true);
            }
            else
            {
                File.Move(temporarySavePath, fullDestinationPath);
            }

            // The unsaved flag is cleared only after the file is in place. A failed save leaves it
            // set, so OnAppClosing and CheckUnSave still treat the document as dirty.
            HasUnsavedContent = false;

            try
            {
                // A failure rebuilding thumbnails is only logged. The file has already been
                // written, so the save still reports success.
                LoadPdfPageThumbnailList();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, nameof(SaveDocument));
            }
            return true;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, nameof(SaveDocument));
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Save", "Failed");
            // An access-denied failure gets its own message (read-only file or folder). Every
            // other exception shares the generic save-error text.
            HandyControl.Controls.MessageBox.Error(PDFConverter.Helper.ResourceHelper.LoadString(ex is UnauthorizedAccessException ? "FileCantWrite" : "Msg_SaveFileError"), PDFConverter.Helper.ResourceHelper.LoadString("Label_Error"));
            return false;
        }
        finally
        {
            // Runs on success and on failure. After a successful Move or Replace the temporary
            // file no longer exists and DeleteTemporarySaveFile returns early. After a failure it
            // removes the leftover.
            DeleteTemporarySaveFile(temporarySavePath);
            DeleteTemporarySaveFile(backupPath);
        }
    }

    /// <summary>
    /// Cleanup errors are only logged and never rethrown, so they cannot turn a successful save
    /// into a failure.
    /// </summary>
    private static void DeleteTemporarySaveFile(string filePath)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
        {
            return;
        }

        try
        {
            File.Delete(filePath);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, nameof(DeleteTemporarySaveFile));
        }
    }

    private void UpdateCurrentEditorPagePath(string filePath)
    {
        var editorPageModel = ViewModelLocator.Instance.PDFEditorVM.EditorPageList
            .FirstOrDefault(x => x.TabItemUserControl?.DataContext == this);
        if (editorPageModel is null)
        {
            return;
        }

        editorPageModel.FilePath = filePath;
        editorPageModel.Header = Path.GetFileName(filePath);
    }

    private void DoSaveAs()
    {
        SaveAs();
    }

    private void DoSave()
    {
        Save();
    }

    private RelayCommand _printCommand;

    public RelayCommand PrintCommand => _printCommand ??= new RelayCommand(Print);

    public void Print()
    {
        GlobalConfig.GlobalConfig.TemporaryVariableConfig.IsUsingFeatures = true;
        BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFPrint, "2");
        string limitEvent = "PDF_Edit";
        if (!SettingConfig.Instance.IsVip())
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");
            LimitToastHelp.ShowLimitToastAsync(limitEvent, ConvertType.PDFEdit);
            return;
        }

        XBulkPrintWindow printWindow = new XBulkPrintWindow();
        printWindow.Filter = "PDF(*.pdf)|*.pdf";
        printWindow.LoadPrintDocumentFunc = (path) =>
        {
            if (path?.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) == true)
            {
                var doc = TryOpenPdfFile(path);
                if (doc != null)
                {
                    return new XPDFPrintDocument(doc) { DocumentName = Path.GetFileName(path), CurrentPrintNo = 1 };
                }
            }
            return null;
        };

        if (Document != null)
        {
            XPDFPrintDocument printDocument = new XPDFPrintDocument(Document);
            printDocument.DocumentName = Path.GetFileName(PdfFilePath);
            // The current page is passed in 1-based form (PageIndex + 1).
            printDocument.CurrentPrintNo = PageIndex + 1;
            printWindow.AddFile(PdfFilePath, printDocument);
        }
        printWindow.Owner = System.Windows.Application.Current.MainWindow;
        printWindow.ShowDialog();
    }
    #region 编辑工具
    public HighlightEditTool HighlightEditTool { get; }
    public LineDrawEditTool LineDrawEditTool { get; }
    public TextEditTool TextEditTool { get; }
    public TextAndImageEditTool TextAreaEditTool { get; }
    public CircleDrawEditTool CircleDrawEditTool { get; }
    public SquareDrawEditTool SquareDrawEditTool { get; }
    public InkDrawEditTool InkDrawEditTool { get; }
    public AddTextAnnotationEditTool AddTextAnnotationEditTool { get; }
    public EraserEditTool EraserEditTool { get; }
    public ImageEditTool ImageEditTool { get; }
    public SelectEditTool SelectionEditTool { get; private set; }

    private bool _isEditMode;

    public bool IsEditMode
    {
        get => _isEditMode;
        set
        {
            _isEditMode = value;
            OnPropertyChanged(nameof(IsEditMode));
            if (_isEditMode)
            {
                EditMode = PdfEditMode.Text;
            }
            else
            {
                EditMode = PdfEditMode.Selection;
            }
            if (value)
            {
                BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Edit", "Begin");
            }
        }
    }

    public const PdfEditMode DefaultEditMode = PdfEditMode.Text;

    private PdfEditMode _editMode;

    public PdfEditMode EditMode
    {
        get => _editMode;
        set
        {
            _editMode = value;
            OnPropertyChanged(nameof(EditMode));
            SetEditTool();
        }
    }

    private PdfEditMode _curDrawEditMode;

    private IEditTool _editTool;

    public IEditTool EditTool
    {
        get => _editTool;
        set
        {
            _editTool = value;
            OnPropertyChanged(nameof(EditTool));
        }
    }

    private double _drawWidth;
    private SolidColorBrush _currentSelectBursh;
    private SolidColorBrush _currentFillBursh;

    public SolidColorBrush CurrentSelectBursh
    {
        get { return _currentSelectBursh; }
        set
        {
            _currentSelectBursh = value;
            OnPropertyChanged(nameof(CurrentSelectBursh));
            if (_currentSelectBursh != null)
            {
                InkDrawEditTool.Color = _currentSelectBursh.Color;
                LineDrawEditTool.Color = _currentSelectBursh.Color;
                CircleDrawEditTool.StrokeColor = _currentSelectBursh.Color;
                SquareDrawEditTool.StrokeColor = _currentSelectBursh.Color;
            }
        }
    }
    /// <summary>
    /// 画笔、方形、线形画笔粗细
    /// </summary>
    public double DrawWidth
    {
        get => _drawWidth;
        set
        {
            _drawWidth = value;
            OnPropertyChanged(nameof(DrawWidth));
            if (value > 0)
            {
                InkDrawEditTool.Width = System.Convert.ToSingle(value);
                LineDrawEditTool.Width = System.Convert.ToSingle(value);
                CircleDrawEditTool.Width = System.Convert.ToSingle(value);
                SquareDrawEditTool.Width = System.Convert.ToSingle(value);
            }
        }
    }
    public SolidColorBrush CurrentFillBursh
    {
        get { return _currentFillBursh; }
        set
        {
            _currentFillBursh = value;
            OnPropertyChanged(nameof(CurrentFillBursh));
            if (_currentFillBursh != null)
            {
                CircleDrawEditTool.FillColor = _currentFillBursh.Color;
                SquareDrawEditTool.FillColor = _currentFillBursh.Color;
            }
        }
    }

    private double _drawFontSize;

    public double DrawFontSize
    {
        get => _drawFontSize;
        set
        {
            _drawFontSize = value;
            OnPropertyChanged(nameof(DrawFontSize));
            TextEditTool.FontSize = System.Convert.ToSingle(value);
        }
    }

    private SolidColorBrush _drawFontColor;

    public SolidColorBrush DrawFontColor
    {
        get => _drawFontColor;
        set
        {
            _drawFontColor = value;
            OnPropertyChanged(nameof(DrawFontColor));
            if (value is not null)
            {
                TextEditTool.FillColor = value.Color;
            }
        }
    }
    #endregion

    private ICommand _signCommand;

    public ICommand SignCommand => _signCommand ??= new RelayCommand(SignHandle);

    private void SignHandle()
    {
        BelviLixAnalyTool.SendReportFunction("Signature");
    }

    private ICommand _fontColorCommand;

    public ICommand FontColorCommand => _fontColorCommand ??= new RelayCommand(FontColorHandle);

    private void FontColorHandle()
    {
        BelviLixAnalyTool.SendReportFunction("FontColor");
    }

    private RelayCommand<SolidColorBrush> _setCurrentSelectBursh;

    public RelayCommand<SolidColorBrush> SetCurrentSelectBurshCommand => _setCurrentSelectBursh ??= new RelayCommand<SolidColorBrush>(SetCurrentSelectBursh);


    private RelayCommand<SolidColorBrush> _setCurrentFillBursh;

    public RelayCommand<SolidColorBrush> SetCurrentFillBurshCommand => _setCurrentFillBursh ??= new RelayCommand<SolidColorBrush>(SetCurrentFillBursh);

    private RelayCommand<SolidColorBrush> _setCurrentFontBursh;

    public RelayCommand<SolidColorBrush> SetCurrentFontBurshCommand => _setCurrentFontBursh ??= new RelayCommand<SolidColorBrush>(SetCurrentFontBursh);


    private RelayCommand<PdfEditMode> _editModeFunction;

    public RelayCommand<PdfEditMode> EditModeFunctionCommand => _editModeFunction ??= new RelayCommand<PdfEditMode>(EditModeFunction);

    /// <summary>
    /// 编辑模式功能使用日志上报
    /// </summary>
    /// <param name="pdfEditMode"></param>
    private void EditModeFunction(PdfEditMode pdfEditMode)
    {
        GlobalConfig.GlobalConfig.TemporaryVariableConfig.IsUsingFeatures = true;
        string functionName = "";
        switch (pdfEditMode)
        {
            case PdfEditMode.None:
                return;
            case PdfEditMode.Pen:
                functionName = "画笔";
                break;
            case PdfEditMode.Text:
                functionName = "文本";
                break;
            case PdfEditMode.Note:
                functionName = "注释";
                break;
            case PdfEditMode.Circle:
                functionName = "椭圆";
                break;
            case PdfEditMode.Rectangle:
                functionName = "矩形";
                break;
            case PdfEditMode.Line:
                functionName = "直线";
                break;
            case PdfEditMode.Arrow:
                functionName = "箭头";
                break;
            case PdfEditMode.Eraser:
                functionName = "橡皮擦";
                break;
        }

        BelviLixAnalysisManager.TrackCustomEventReport("PDFEdit", "编辑", functionName, "");
    }


    public void SetCurrentSelectBursh(SolidColorBrush brush)
    {
        CurrentSelectBursh = brush;
    }

    public void SetCurrentFillBursh(SolidColorBrush brush)
    {
        CurrentFillBursh = brush;
    }

    public void SetCurrentFontBursh(SolidColorBrush brush)
    {
        DrawFontColor = brush;
    }
    private bool _isNewEditingFunctionRoleA;

    public bool IsNewEditingFunctionRoleA
    {
        get => _isNewEditingFunctionRoleA;
        set
        {
            _isNewEditingFunctionRoleA = value;
            OnPropertyChanged(nameof(IsNewEditingFunctionRoleA));
            OnPropertyChanged(nameof(IsNewEditingFunctionRoleB));
        }
    }

    public bool IsNewEditingFunctionRoleB => !IsNewEditingFunctionRoleA;


    /// <summary>
    /// Draw modes are remembered so DrawEdit reopens the last shape tool. Outside edit mode only
    /// Highlight keeps a tool; every other mode clears it.
    /// </summary>
    private void SetEditTool()
    {
        ShowDrawEditPopup = false;
        if (EditMode == PdfEditMode.Line || EditMode == PdfEditMode.Arrow ||
            EditMode == PdfEditMode.Rectangle || EditMode == PdfEditMode.Circle || EditMode == PdfEditMode.Pen)
        {
            _curDrawEditMode = EditMode;
        }
        if (!IsEditMode && EditMode is not PdfEditMode.Highlight)
        {
            EditTool = null;
            return;
        }
        switch (EditMode)
        {
            case PdfEditMode.Text:
                EditTool = TextAreaEditTool;
                break;
            case PdfEditMode.TextBlock:
                EditTool = TextEditTool;
                break;
            case PdfEditMode.Pen:
                InkDrawEditTool.Width = (int)DrawWidth;
                InkDrawEditTool.Color = CurrentSelectBursh.Color;
                InkDrawEditTool.BorderStyles = BorderStyles.NONE;
                EditTool = InkDrawEditTool;
                break;
            case PdfEditMode.Circle:
                CircleDrawEditTool.Width = (int)DrawWidth;
                CircleDrawEditTool.StrokeColor = CurrentSelectBursh.Color;
                CircleDrawEditTool.FillColor = CurrentFillBursh.Color;
                CircleDrawEditTool.BorderStyles = BorderStyles.NONE;
                EditTool = CircleDrawEditTool;
                break;
            case PdfEditMode.Rectangle:
                SquareDrawEditTool.Width = (int)DrawWidth;
                SquareDrawEditTool.StrokeColor = CurrentSelectBursh.Color;
                SquareDrawEditTool.FillColor = CurrentFillBursh.Color;
                SquareDrawEditTool.BorderStyles = BorderStyles.NONE;
                EditTool = SquareDrawEditTool;
                break;
            case PdfEditMode.Line:
                LineDrawEditTool.Width = (int)DrawWidth;
                LineDrawEditTool.Color = CurrentSelectBursh.Color;
                LineDrawEditTool.BorderStyles = BorderStyles.NONE;
                LineDrawEditTool.StartEndingStyles = LineEndingStyles.NONE;
                LineDrawEditTool.EndEndingStyles = LineEndingStyles.NONE;
                EditTool = LineDrawEditTool;
                break;
            case PdfEditMode.Arrow:
                LineDrawEditTool.Width = (int)DrawWidth;
                LineDrawEditTool.Color = CurrentSelectBursh.Color;
                LineDrawEditTool.BorderStyles = BorderStyles.NONE;
                LineDrawEditTool.StartEndingStyles = LineEndingStyles.NONE;
                LineDrawEditTool.EndEndingStyles = LineEndingStyles.OpenArrow;
                EditTool = LineDrawEditTool;
                break;
            case PdfEditMode.Note:
                EditTool = AddTextAnnotationEditTool;
                break;
            case PdfEditMode.Eraser:
                EditTool = EraserEditTool;
                break;
            case PdfEditMode.Image:
                EditTool = ImageEditTool;
                break;
            case PdfEditMode.Selection:
                // The selection tool is created on first use and reused after that.
                if (SelectionEditTool == null)
                {
                    SelectionEditTool = new SelectEditTool(this.TextAreaEditTool);
                }
                EditTool = SelectionEditTool;
                break;
            case PdfEditMode.Highlight:
                EditTool = HighlightEditTool;
                break;
            default:
                EditTool = null;
                break;
        }
    }

    #region undo redo
    public Action UndoAction { get; set; }

    public Action RedoAction { get; set; }

    private bool _canUndo;

    /// <summary>
    /// Setting the undo flag also sets HasUnsavedContent. Any undoable edit marks the document
    /// dirty, and undoing everything clears that mark.
    /// </summary>
    public bool CanUndo
    {
        get { return _canUndo; }
        set
        {
            _canUndo = value;
            HasUnsavedContent = value;
            OnPropertyChanged(nameof(CanUndo));
        }
    }

    private bool _canRedo;

    public bool CanRedo
    {
        get { return _canRedo; }
        set
        {
            _canRedo = value;
            OnPropertyChanged(nameof(CanRedo));
        }
    }

    private RelayCommand _undoCommand;

    public RelayCommand UndoCommand => _undoCommand ??= new RelayCommand(() =>
                                       {
                                           UndoAction?.Invoke();
                                       });

    private RelayCommand _redoCommand;

    public RelayCommand RedoCommand => _redoCommand ??= new RelayCommand(() =>
                                       {
                                           RedoAction?.Invoke();
                                       });

    private RelayCommand<TransactionUndoneEventArgs> _undoneCommand;

    public RelayCommand<TransactionUndoneEventArgs> UndoneCommand => _undoneCommand ??= new RelayCommand<TransactionUndoneEventArgs>(Undone);

    private RelayCommand<TransactionDoneEventArgs> _redoneCommand;

    public RelayCommand<TransactionDoneEventArgs> RedoneCommand => _redoneCommand ??= new RelayCommand<TransactionDoneEventArgs>(Redone);

    private RelayCommand _translationCommand;

    public RelayCommand TranslationCommand => _translationCommand ??= new RelayCommand(TranslationCommandHandler);

    private void TranslationCommandHandler()
    {
        BelviLixAnalyTool.SendReportFunction(ConvertType.PDFTranslation);
        string limitEvent = "PDF_Edit";
        if (!SettingConfig.Instance.IsVip())
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Edit_Operation", "PDF_Edit", "Operation", "Cancel");
            LimitToastHelp.ShowLimitToastAsync(limitEvent, ConvertType.PDFEdit);
            return;
        }
        TranslationHelper.ShowFullTextTranslation(PdfFilePath, this.PageCount);
    }

    /// <summary>
    /// Undo mirrors the page operation in the thumbnail list: an undone insert removes its item, an
    /// undone delete restores the items, an undone rotation refreshes the angles.
    /// </summary>
    public void Undone(TransactionUndoneEventArgs e)
    {
        var insertPageTransaction = e.Transaction as InsertPageTransaction;
        if (insertPageTransaction != null)
        {
            DeleteThumbnailItem(insertPageTransaction.InsertIndex);
            return;
        }
        var deletePageTransaction = e.Transaction as DeletePagesTransaction;
        if (deletePageTransaction != null)
        {
            foreach (int pageIndex in deletePageTransaction.PageIndexList)
            {
                InsertThumbnailItem(pageIndex);
            }
            return;
        }
        var rotatePagesTransaction = e.Transaction as RotatePagesTransaction;
        if (rotatePagesTransaction != null)
        {
            foreach (var pageIndex in rotatePagesTransaction.PageIndexList)
            {
                PdfPageThumbnailList[pageIndex].UpdateAngle();
            }

            UpdateDocLayoutAction?.Invoke();
            // Scrolls to the last rotated page. An empty index list gives 0.
            PageIndexWithScroll = rotatePagesTransaction.PageIndexList.LastOrDefault();
        }
    }

    /// <summary>
    /// Redo repeats the original thumbnail change. It is the exact inverse of Undone for insert and
    /// delete.
    /// </summary>
    public void Redone(TransactionDoneEventArgs e)
    {
        var insertPageTransaction = e.Transaction as InsertPageTransaction;
        if (insertPageTransaction != null)
        {
            InsertThumbnailItem(insertPageTransaction.InsertIndex);
            return;
        }
        var deletePageTransaction = e.Transaction as DeletePagesTransaction;
        if (deletePageTransaction != null)
        {
            foreach (int pageIndex in deletePageTransaction.PageIndexList)
            {
                DeleteThumbnailItem(pageIndex);
            }
            return;
        }
        var rotatePagesTransaction = e.Transaction as RotatePagesTransaction;
        if (rotatePagesTransaction != null)
        {
            foreach (var pageIndex in rotatePagesTransaction.PageIndexList)
            {
                PdfPageThumbnailList[pageIndex].UpdateAngle();
            }

            UpdateDocLayoutAction?.Invoke();
            PageIndexWithScroll = rotatePagesTransaction.PageIndexList.LastOrDefault();
        }
    }
    #endregion

    #region Navigate Pages
    private Action _scrollToPageAction;

    public Action ScrollToPageAction
    {
        get
        {
            return _scrollToPageAction;
        }
        set
        {
            if (value != _scrollToPageAction)
            {
                _scrollToPageAction = value;
                OnPropertyChanged(nameof(ScrollToPageAction));
            }
        }
    }

    private RelayCommand _previousPageCommand;

    public RelayCommand PreviousPageCommand => _previousPageCommand ??= new RelayCommand(PreviousPage, CanPreviousPage);

    private RelayCommand _nextPageCommand;

    public RelayCommand NextPageCommand => _nextPageCommand ??= new RelayCommand(NextPage, CanNextPage);

    public void PreviousPage()
    {
        if (PageIndexWithScroll > 0)
        {
            PageIndexWithScroll--;
        }
    }

    public bool CanPreviousPage()
    {
        if (Document == null || ScrollToPageAction == null)
        {
            return false;
        }
        return PageIndex > 0;
    }

    public void NextPage()
    {
        if (PageIndexWithScroll < PageCount - 1)
        {
            PageIndexWithScroll++;
        }
    }

    public bool CanNextPage()
    {
        if (Document == null || ScrollToPageAction == null)
        {
            return false;
        }
        return PageIndex < PageCount - 1;
    }
    #endregion

    #region 缩放
    private int _zoom;

    /// <summary>
    /// Zoom is clamped to 10–500 percent. A value not in the preset list becomes a "custom" item at
    /// the top of the list, and that item is replaced on the next change. Example: 137 shows as
    /// "137%" first in the list.
    /// </summary>
    public int Zoom
    {
        get { return _zoom; }
        set
        {
            _zoom = value;
            if (_zoom < MIN_ZOOM)
            {
                _zoom = MIN_ZOOM;
            }
            else if (_zoom > MAX_ZOOM)
            {
                _zoom = MAX_ZOOM;
            }
            OnPropertyChanged(nameof(Zoom));

            if (ZoomItemList.FirstOrDefault()?.Custom == true)
            {
                ZoomItemList.RemoveAt(0);
            }
            _selectedZoomItem = ZoomItemList.FirstOrDefault(p => p.Value == _zoom);
            if (_selectedZoomItem == null)
            {
                ZoomItem item = new ZoomItem() { Value = _zoom, Custom = true };
                ZoomItemList.Insert(0, item);
                _selectedZoomItem = item;
            }
            OnPropertyChanged(nameof(SelectedZoomItem));
        }
    }

    /// <summary>
    /// Sizes 8 to 80 (73 entries).
    /// </summary>
    public ObservableCollection<float> FontSizes { get; } = new ObservableCollection<float>(Enumerable.Range(8, 73).Select(p => (float)p));

    private float? _fontSize;
    public float? FontSize
    {
        get { return _fontSize; }
        set
        {
            if (value.HasValue)
            {
                var val = value.Value;
                if (!FontSizes.Contains(val))
                {
                    // Before a size not in the list is added, the list is trimmed to 65 entries.
                    // Example: adding 9.5 to the initial list drops 73–80 and leaves 66 entries.
                    while (FontSizes.Count > 65)
                    {
                        FontSizes.RemoveAt(FontSizes.Count - 1);
                    }
                    FontSizes.Add(val);
                }
            }
            _fontSize = value;
            OnPropertyChanged(nameof(FontSize));
            OnPropertyChanged(nameof(FontSizeWithUpdate));
        }
    }

    public float? FontSizeWithUpdate
    {
        get
        {
            if (FontSize == null)
            {
                return 0;
            }
            return FontSize;
        }
        set
        {
            FontSize = value;
            // The selection is changed only when the caret has font info and the value actually
            // differs. That avoids pushing a redundant edit when the UI echoes the caret's own
            // value.
            if (TextAreaEditTool.TryGetCaretFontInfo(out var settings))
            {
                var oldValue = settings.FontSize;
                if (oldValue != value)
                {
                    TextAreaEditTool.ChangeSelectionTextFont(new TextSettings()
                    {
                        FontSize = value
                    });
                    // A changed size also becomes the default for new text areas. A null size
                    // falls back to 12.
                    PdfTextAreaV4.DefaultFontSize = FontSize ?? 12;
                }
            }
        }
    }

    private float _lineSpacing;
    public float LineSpacing
    {
        get { return _lineSpacing; }
        set
        {
            _lineSpacing = value;
            OnPropertyChanged(nameof(LineSpacing));
            OnPropertyChanged(nameof(LineSpacingWithUpdate));
        }
    }

    public float LineSpacingWithUpdate
    {
        get { return LineSpacing; }
        set
        {
            LineSpacing = value;
            if (TextAreaEditTool.TryGetCaretLineSpacing(out var lineSpacing))
            {
                if (lineSpacing != value)
                {
                    TextAreaEditTool.ChangeLineSpacing(value);
                }
            }
        }
    }

    private float _charSpacing;
    public float CharSpacing
    {
        get { return _charSpacing; }
        set
        {
            _charSpacing = value;
            OnPropertyChanged(nameof(CharSpacing));
            OnPropertyChanged(nameof(CharSpacingWithUpdate));
        }
    }

    public float CharSpacingWithUpdate
    {
        get { return CharSpacing; }
        set
        {
            CharSpacing = value;
            if (TextAreaEditTool.TryGetCaretFontInfo(out var settings))
            {
                var oldValue = settings.CharSpacing;
                if (oldValue != value)
                {
                    TextAreaEditTool.ChangeSelectionTextFont(new TextSettings() { CharSpacing = value });
                }
            }
        }
    }

    private bool _isItalic;

    public bool IsItalic
    {
        get { return _isItalic; }
        set
        {
            _isItalic = value;
            OnPropertyChanged(nameof(IsItalic));
            OnPropertyChanged(nameof(IsItalicWithUpdate));
        }
    }

    public bool IsItalicWithUpdate
    {
        get { return IsItalic; }
        set
        {
            IsItalic = value;
            if (TextAreaEditTool.TryGetCaretFontInfo(out var settings))
            {
                var oldValue = settings.IsItalic;
                if (oldValue != value)
                {
                    TextAreaEditTool.ChangeSelectionTextFont(new TextSettings() { IsItalic = value });
                }
            }
            BelviLixAnalyTool.SendReportFunction("FontItalic");
        }
    }

    private bool _isBold;

    public bool IsBold
    {
        get { return _isBold; }
        set
        {
            _isBold = value;
            OnPropertyChanged(nameof(IsBold));
            OnPropertyChanged(nameof(IsBoldWithUpdate));
        }
    }

    public bool IsBoldWithUpdate
    {
        get { return IsBold; }
        set
        {
            IsBold = value;
            if (TextAreaEditTool.TryGetCaretFontInfo(out var settings))
            {
                var oldValue = settings.IsBold;
                if (oldValue != value)
                {
                    TextAreaEditTool.ChangeSelectionTextFont(new TextSettings() { IsBold = value });
                }
            }
            BelviLixAnalyTool.SendReportFunction("FontBold");
        }
    }

    public ObservableCollection<FontItem> FontNameCollection { get; } = new ObservableCollection<FontItem>();
    private FontItem _selectedFontName;
    public FontItem SelectedFontName
    {
        get => _selectedFontName;
        set
        {
            // Re-selecting the same item first switches briefly to another item and notifies. This
            // forces the bound combo box to refresh before the real value is set again.
            if (_selectedFontName == value)
            {
                _selectedFontName = FontNameCollection.FirstOrDefault(p => p != value);
                OnPropertyChanged(nameof(SelectedFontName));
                OnPropertyChanged(nameof(SelectedFontNameWithUpdate));
            }
            _selectedFontName = value;
            OnPropertyChanged(nameof(SelectedFontName));
            OnPropertyChanged(nameof(SelectedFontNameWithUpdate));
        }
    }

    public FontItem SelectedFontNameWithUpdate
    {
        get => SelectedFontName;
        set
        {
            SelectedFontName = value;
            TextSettings settings;
            if (value != null && TextAreaEditTool.TryGetCaretFontInfo(out settings) && settings.FontName != value.BaseName)
            {
                TextAreaEditTool.ChangeSelectionTextFont(new TextSettings()
                {
                    FontName = value.BaseName,
                });
            }
        }
    }

    public class FontItem
    {
        public string BaseName { get; set; }
        public string Name { get; set; }
    }

    private SolidColorBrush _areaEditFontColor;
    private RelayCommand<SolidColorBrush> _setAreaEditFontBurshCommand;

    /// <summary>
    /// 修改文本色
    /// </summary>
    public RelayCommand<SolidColorBrush> SetAreaEditFontBurshCommand => _setAreaEditFontBurshCommand ??= new RelayCommand<SolidColorBrush>(SetAreaEditFontBursh);

    public void SetAreaEditFontBursh(SolidColorBrush brush)
    {
        AreaEditFontColorWithUpdate = brush;
    }

    public SolidColorBrush AreaEditFontColor
    {
        get => _areaEditFontColor;
        set
        {
            _areaEditFontColor = value;
            OnPropertyChanged(nameof(AreaEditFontColor));
            OnPropertyChanged(nameof(AreaEditFontColorWithUpdate));
        }
    }

    public SolidColorBrush AreaEditFontColorWithUpdate
    {
        get => AreaEditFontColor;
        set
        {
            AreaEditFontColor = value;
            if (value is not null)
            {
                FS_COLOR textColor = value.Color.ConvertToFSCOLOR();
                if (TextAreaEditTool.TryGetCaretFontInfo(out var settings))
                {
                    var oldValue = settings.FillColor;
                    if (oldValue != textColor)
                    {
                        TextAreaEditTool.ChangeSelectionTextFont(new TextSettings() { FillColor = textColor });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fonts are listed by display name. BaseName holds the English family name that is compared
    /// against document fonts. A named default is selected if installed, otherwise the first font.
    /// </summary>
    private void InitFontNameCollection()
    {
        using (InstalledFontCollection fonts = new InstalledFontCollection())
        {
            foreach (System.Drawing.FontFamily familyType in fonts.Families)
            {
                var item = new FontItem()
                {
                    BaseName = familyType.GetName(new CultureInfo("en").LCID),
                    Name = familyType.Name
                };
                FontNameCollection.Add(item);
            }
            _selectedFontName = FontNameCollection.FirstOrDefault(p => p.Name == "微软雅黑");
            if (_selectedFontName == null)
            {
                _selectedFontName = FontNameCollection.FirstOrDefault();
            }
        }
    }
    #endregion



    public string PageSizeString
    {
        get
        {
            if (Document == null)
            {
                return string.Empty;
            }
            PdfPage page = Document.Pages.CurrentPage;
            // Points are converted to millimetres at 0.3528 mm per point. Example: 595×842 becomes
            // 210×297mm.
            return $"{page.Width * 0.3528:0}×{page.Height * 0.3528:0}mm";
        }
    }


    private EditModeEx _editModeEx;

    /// <summary>
    /// Choosing TextEdit while already in TextEdit toggles back to Select. This lets one button
    /// both enter and exit content editing.
    /// </summary>
    public EditModeEx EditModeEx
    {
        get => _editModeEx;
        set
        {
            if (_editModeEx == EditModeEx.TextEdit && value == EditModeEx.TextEdit)
            {
                _editModeEx = EditModeEx.Select;
            }
            else
            {
                _editModeEx = value;
            }

            OnEditModeExChanged();
            OnPropertyChanged(nameof(CanAddNewTextArea));
            OnPropertyChanged(nameof(CanAddNewImage));
        }
    }

    private TextEditModeEx _lastTextEditModeEx;

    private TextEditModeEx _textEditModeEx;

    public TextEditModeEx TextEditModeEx
    {
        get => _textEditModeEx;
        set
        {
            _textEditModeEx = value;
            _lastTextEditModeEx = value;
            OnPropertyChanged(nameof(TextEditModeEx));
            switch (TextEditModeEx)
            {
                case TextEditModeEx.Paragraph:
                    IsEditMode = true;
                    EditMode = PdfEditMode.Text;
                    TextAreaEditTool.UpdatePageTextAreasCache();
                    break;
                case TextEditModeEx.Block:
                    IsEditMode = true;
                    EditMode = PdfEditMode.TextBlock;
                    break;
            }
        }
    }

    /// <summary>
    /// Text-area and image insertion are mutually exclusive. Enabling one while both are on turns
    /// the other off. Enabling either also switches into TextEdit.
    /// </summary>
    public bool CanAddNewTextArea
    {
        get => EditModeEx == EditModeEx.TextEdit && TextAreaEditTool.CanAddNewTextArea;
        set
        {
            TextAreaEditTool.CanAddNewTextArea = value;
            if (TextAreaEditTool.CanAddNewTextArea && EditModeEx != EditModeEx.TextEdit)
            {
                EditModeEx = EditModeEx.TextEdit;
                BelviLixAnalyTool.SendReportFunction("TextEdit");
            }
            if (CanAddNewTextArea && CanAddNewImage)
            {
                CanAddNewImage = false;
            }
            OnPropertyChanged(nameof(CanAddNewTextArea));
        }
    }

    public bool CanAddNewImage
    {
        get => EditModeEx == EditModeEx.TextEdit && TextAreaEditTool.CanAddNewImage;
        set
        {
            TextAreaEditTool.CanAddNewImage = value;
            if (TextAreaEditTool.CanAddNewImage && EditModeEx != EditModeEx.TextEdit)
            {
                BelviLixAnalyTool.SendReportFunction("ImageEdit");
                EditModeEx = EditModeEx.TextEdit;
            }
            if (CanAddNewTextArea && CanAddNewImage)
            {
                CanAddNewTextArea = false;
            }
            OnPropertyChanged(nameof(CanAddNewImage));
        }
    }

    public string TextEditModelLabel => EditModeEx == EditModeEx.TextEdit
        ? ResourceHelper.LoadString("EditorExitEdit")
        : ResourceHelper.LoadString("EditorContentEdit");

    private void OnEditModeExChanged()
    {
        OnPropertyChanged(nameof(EditModeEx));
        OnPropertyChanged(nameof(TextEditModelLabel));
        // Any mode other than Hand or Select ends page editing.
        if (EditModeEx is not EditModeEx.Hand and not EditModeEx.Select)
            IsPageEditing = false;
        switch (EditModeEx)
        {
            case EditModeEx.Hand:
                IsEditMode = false;
                EditMode = PdfEditMode.None;
                break;
            case EditModeEx.Select:
                IsEditMode = false;
                EditMode = PdfEditMode.Selection;
                break;
            case EditModeEx.Eraser:
                IsEditMode = true;
                EditMode = PdfEditMode.Eraser;
                BelviLixAnalyTool.SendReportFunction("Eraser");
                break;
            case EditModeEx.TextEdit:
            case EditModeEx.ImageEdit:
                // Text and image editing return to whichever text sub-mode (paragraph or block)
                // was last used.
                TextEditModeEx = _lastTextEditModeEx;
                break;
            case EditModeEx.DrawEdit:
                IsEditMode = true;
                EditMode = _curDrawEditMode;
                ShowDrawEditPopup = true;
                BelviLixAnalyTool.SendReportFunction("DrawEdit");
                break;
            case EditModeEx.NoteEdit:
                IsEditMode = true;
                EditMode = PdfEditMode.Note;
                BelviLixAnalyTool.SendReportFunction("NoteEdit");
                break;
            case EditModeEx.Highlight:
                IsEditMode = false;
                EditMode = PdfEditMode.Highlight;
                BelviLixAnalyTool.SendReportFunction("Highlight");
                break;
        }
    }

    private bool _showDrawEditPopup;

    public bool ShowDrawEditPopup
    {
        get => _showDrawEditPopup;
        set
        {
            _showDrawEditPopup = value;
            OnPropertyChanged(nameof(ShowDrawEditPopup));
        }
    }

    private ICommand _incrementFontSizeCommand;

    public ICommand IncrementFontSizeCommand
    {
        get => _incrementFontSizeCommand ??= new RelayCommand(IncrementFontSize);
    }

    private ICommand _decrementFontSizeCommand;

    public ICommand DecrementFontSizeCommand
    {
        get => _decrementFontSizeCommand ??= new RelayCommand(DecrementFontSize);
    }

    private ICommand _showTextSearchControlCommand;

    public ICommand ShowTextSearchControlCommand
    {
        get => _showTextSearchControlCommand ??= new RelayCommand(ShowTextSearchControl);
    }

    public ICommand ShowSignatureWindowCommand
    {
        get => _showSignatureWindowCommand ??= new RelayCommand(ShowSignatureWindow);
    }

    public void ShowSignatureWindow()
    {
        // No new signature can be created once the signature store is full.
        if (SignatureFiles.Instance.IsFull)
        {
            CommonMessageBox.Show($"签名存储数量已达到上限，无法添加。", CommonMessageBoxIcon.Prompt);
            return;
        }
        Window window = new Window();
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.Owner = Application.Current.MainWindow;
        SignatureControl signatureControl = new()
        {
            PdfEditor = PdfEditor
        };
        window.Content = signatureControl;
        window.Width = 700;
        window.Height = 400;
        window.ResizeMode = ResizeMode.NoResize;
        WindowChrome.SetWindowChrome(window, new WindowChrome()
        {
            CaptionHeight = 32,
            GlassFrameThickness = new Thickness(-1),
            ResizeBorderThickness = new Thickness(5),
            NonClientFrameEdges = NonClientFrameEdges.None,
            UseAeroCaptionButtons = false
        });
        bool? result = window.ShowDialog();
        if (result.GetValueOrDefault())
        {
            if (EditModeEx != EditModeEx.TextEdit)
            {
                EditModeEx = EditModeEx.TextEdit;
            }
        }
    }

    public void IncrementFontSize()
    {
        if (FontSize != null)
        {
            var value = FontSize.Value + 1;
            // Only sizes from 8 to 72 are reached by the buttons. Example: 72 plus one is ignored.
            if (value >= 8 && value <= 72)
            {
                FontSizeWithUpdate = value;
            }
        }
        BelviLixAnalyTool.SendReportFunction("FontSize");
    }

    public void DecrementFontSize()
    {
        if (FontSize != null)
        {
            var value = FontSize.Value - 1;
            if (value >= 8 && value <= 72)
            {
                FontSizeWithUpdate = value;
            }
        }
        BelviLixAnalyTool.SendReportFunction("FontSize");
    }

    public void SelectedTextUnderline(SolidColorBrush brush)
    {
        if (EditTool is TextAreaEditToolV4 textEditTool)
        {
            try
            {
                var page = textEditTool.GetSelectedTextPage();
                var fsrects = textEditTool.GetSelectedTextHighlightFSRects();
                if (page is not null && fsrects is not null && fsrects.Length > 0)
                {
                    PdfEx.Ex_Underline(textEditTool.PdfEditor, page.PageIndex, fsrects, new FS_COLOR(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                    textEditTool.PdfEditor.UpdateDocLayout();
                }
            }
            catch (Exception)
            {

            }
        }
    }

    public void SelectedTextHighlight(SolidColorBrush brush)
    {
        if (EditTool is TextAreaEditToolV4 textEditTool)
        {
            try
            {
                var page = textEditTool.GetSelectedTextPage();
                var fsrects = textEditTool.GetSelectedTextHighlightFSRects();
                if (page is not null && fsrects is not null && fsrects.Length > 0)
                {
                    PdfEx.Ex_Highlight(textEditTool.PdfEditor, page.PageIndex, fsrects, new FS_COLOR(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                    textEditTool.PdfEditor.UpdateDocLayout();
                }
            }
            catch (Exception)
            {

            }
        }
    }

    private bool _hideContent;

    public bool HideContent
    {
        get => _hideContent;
        set => SetProperty(ref _hideContent, value);
    }

    public void ShowTextSearchControl()
    {
        BelviLixAnalyTool.SendReportFunction("Search");
        HideContent = false;
        LeftSideBar = LeftSideBarType.FindAndReplace;
    }

    private void AddSignToPage(SignatureImageItem item)
    {
        BelviLixAnalyTool.SendReportFunction("Signature");
        if (item is null || PdfEditor?.Document?.Pages?.CurrentPage is null)
        {
            return;
        }
        if (EditModeEx != EditModeEx.TextEdit)
        {
            EditModeEx = EditModeEx.TextEdit;
        }
        SignatureFiles.Instance.AddImageToPage(PdfEditor, PdfEditor.Document.Pages.CurrentPage.PageIndex, item.Path);
    }

    private RelayCommand<SignatureImageItem> _addSignToPageCommand;

    public RelayCommand<SignatureImageItem> AddSignToPageCommand => _addSignToPageCommand ??= new RelayCommand<SignatureImageItem>(AddSignToPage);

    private FindAndReplaceViewModel _findAndReplace;

    private ICommand _findAndReplaceCommand;

    public FindAndReplaceViewModel FindAndReplace
    {
        get => _findAndReplace;
        set
        {
            _findAndReplace = value;
            OnPropertyChanged(nameof(FindAndReplace));
        }
    }

    private ICommand _jumpToPDFCompressionCommand;

    public ICommand JumpToPDFCompressionCommand => _jumpToPDFCompressionCommand ??= new RelayCommand(JumpToPDFCompressionHandle);

    private void JumpToPDFCompressionHandle()
    {
        JumpToFunction(ConvertType.PDFCompress, CheckUnSave());
    }

    private ICommand _jumpToExtractImagesCommand;

    public ICommand JumpToExtractImagesCommand => _jumpToExtractImagesCommand ??= new RelayCommand(JumpToExtractImagesHandle);

    private void JumpToExtractImagesHandle()
    {
        JumpToFunction(ConvertType.PDFImageExtraction, CheckUnSave());
    }

    private ICommand _jumpToWatermarkCommand;

    public ICommand JumpToWatermarkCommand => _jumpToWatermarkCommand ??= new RelayCommand(JumpToWatermarkHandle);

    private void JumpToWatermarkHandle()
    {
        JumpToFunction(ConvertType.PDFAddWatermark, CheckUnSave());
    }

    /// <summary>
    /// Returns false only when the user declines the prompt. Otherwise it tries to save, and the
    /// save may still fail.
    /// </summary>
    bool CheckUnSave()
    {
        if (HasUnsavedContent)
        {
            if (!CommonMessageBox.ShowAndWait(
                         ResourceHelper.LoadString("Msg_ClosingSaveTip"),
                         CommonMessageBoxIcon.Prompt, txtCancel: string.Empty, txtOk: string.Empty, hasCancel: true).GetValueOrDefault())
            {
                return false;
            }
            Save();
        }
        return true;
    }

    void JumpToFunction(ConvertType fun, bool save)
    {
        BelviLixAnalyTool.SendReportFunction(fun);
        // For non-members with unsaved edits the jump is abandoned, because their save attempt
        // cannot succeed.
        if (!SettingConfig.Instance.IsVip() && HasUnsavedContent && save)
        {
            return;
        }
        App.ExeAction = fun.ToString();
        App.AssociateFiles = new string[] { PdfFilePath };
        ViewModelLocator.Instance.Main.HandleRightMenuEvent();
    }

    private bool IsCurrentZoomItem(ZoomItem p)
    {
        return p.Value == Zoom;
    }

    public static bool firstOpen = true;

    private ConvertFloatWidgetViewModel _convertFloatWidget;

    public class ZoomItem
    {
        public int Value { get; set; }
        public string Text => $"{Value}%";
        public bool Custom { get; set; }
    }

    private RelayCommand _zoomOutCommand;

    public RelayCommand ZoomOutCommand => _zoomOutCommand ??= new RelayCommand(ZoomOut);

    private RelayCommand _zoomInCommand;

    public RelayCommand ZoomInCommand => _zoomInCommand ??= new RelayCommand(ZoomIn);

    public ObservableCollection<ZoomItem> ZoomItemList { get; } = new ObservableCollection<ZoomItem>();

    private PdfDocumentEditorViewModel.ZoomItem _selectedZoomItem;

    public PdfDocumentEditorViewModel.ZoomItem SelectedZoomItem
    {
        get => _selectedZoomItem;
        set
        {
            _selectedZoomItem = value;
            OnPropertyChanged(nameof(SelectedZoomItem));
            if (_selectedZoomItem != null)
            {
                SizeMode = PDFConverter.Pdf.Wpf.SizeModes.Zoom;
                // Writes the backing field directly so picking a preset does not go through the
                // Zoom setter's custom-item handling.
                _zoom = _selectedZoomItem.Value;
                OnPropertyChanged(nameof(Zoom));
            }
        }
    }

    public PDFConverter.Pdf.Wpf.SizeModes SizeMode
    {
        get => _sizeMode;
        set
        {
            _sizeMode = value;
            OnPropertyChanged(nameof(SizeMode));
        }
    }

    private RelayCommand<MouseWheelEventArgs> _mouseWheelCommand;

    public RelayCommand<MouseWheelEventArgs> MouseWheelCommand => _mouseWheelCommand ??= new RelayCommand<MouseWheelEventArgs>(MouseWheel);

    public void ZoomOut()
    {
        SizeMode = PDFConverter.Pdf.Wpf.SizeModes.Zoom;
        Zoom -= BUTTON_ZOOM_VALUE;
    }

    public void ZoomIn()
    {
        SizeMode = PDFConverter.Pdf.Wpf.SizeModes.Zoom;
        Zoom += BUTTON_ZOOM_VALUE;
    }

    public void MouseWheel(MouseWheelEventArgs e)
    {
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            e.Handled = true;
            SizeMode = PDFConverter.Pdf.Wpf.SizeModes.Zoom;
            if (e.Delta > 0)
            {
                Zoom += MOUSE_WHEEL_ZOOM_VALUE;
            }
            else
            {
                Zoom -= MOUSE_WHEEL_ZOOM_VALUE;
            }
        }
        else
        {
            if (ViewMode.HasFlag(PDFConverter.Pdf.Wpf.ViewModes.Single))
            {
                var extentHeight = PdfEditor.ExtentHeight;
                var actualHeight = PdfEditor.ActualHeight;
                var verticalOffset = PdfEditor.VerticalOffset;
                bool up = false;
                bool down = false;
                if (extentHeight > actualHeight)
                {
                    // "Down" needs the view to be scrolled to the bottom (offset ≥ extent −
                    // viewport) and the wheel turned towards the user (negative delta). "Up" needs
                    // offset 0 and a positive delta.
                    down = verticalOffset >= extentHeight - actualHeight && e.Delta < 0;
                    up = verticalOffset <= 0 && e.Delta > 0;
                }
                else if (e.Delta > 0)
                {
                    up = true;
                }
                else
                {
                    down = true;
                }
                if (down)
                {
                    // In double view the step is two pages. From index 4 of 6 the next target is
                    // 6, which fails the PageCount check, so the event falls through unhandled.
                    int nextPageIndex = IsDoublePage ? PageIndex + 2 : PageIndex + 1;
                    if (nextPageIndex < PageCount)
                    {
                        SelectedThumbnailItemWithScroll = PdfPageThumbnailList[nextPageIndex];
                        PdfEditor.SetVerticalOffset(0);
                        e.Handled = true;
                    }
                }
                else if (up)
                {
                    int previousPageIndex = IsDoublePage ? PageIndex - 2 : PageIndex - 1;
                    if (previousPageIndex >= 0)
                    {
                        SelectedThumbnailItemWithScroll = PdfPageThumbnailList[previousPageIndex];
                        // Going back lands 10 units above the bottom of the previous page rather
                        // than exactly on it. That keeps the "down" test at the bottom edge from
                        // firing on the very next wheel tick.
                        PdfEditor.SetVerticalOffset(PdfEditor.ExtentHeight - PdfEditor.ActualHeight - 10);
                        e.Handled = true;
                    }
                }
            }
        }
    }

    private RelayCommand<PDFConverter.Pdf.Wpf.SizeModes> _setSizeModeCommand;

    public RelayCommand<PDFConverter.Pdf.Wpf.SizeModes> SetSizeModeCommand => _setSizeModeCommand ??= new RelayCommand<PDFConverter.Pdf.Wpf.SizeModes>(SetPdfSizeMode);

    private PDFConverter.Pdf.Wpf.SizeModes _sizeMode;

    public void SetPdfSizeMode(PDFConverter.Pdf.Wpf.SizeModes sizeMode)
    {
        SizeMode = sizeMode;
        if (sizeMode == PDFConverter.Pdf.Wpf.SizeModes.Zoom)
        {
            Zoom = DEFAULT_ZOOM_VALUE;
        }
    }

    private RelayCommand<bool> _pageRotateCommand;

    public RelayCommand<bool> PageRotateCommand => _pageRotateCommand ??= new RelayCommand<bool>(PageRotate, CanPageRotate);

    public void PageRotate(bool isClockwise)
    {
        if (Document == null || PageIndex < 0)
        {
            return;
        }
        PageRotate(PageIndex, isClockwise);
    }

    public void PageRotate(int pageIndex, bool isClockwise)
    {
        if (Document == null || pageIndex < 0)
        {
            return;
        }
        PageRotate rotation = GetRotate(pageIndex, isClockwise);
        PageRotate(pageIndex, rotation);
    }

    /// <summary>
    /// Rotation values wrap within 0–3 (Normal, 90, 180, 270). Example: 270 (3) turned clockwise
    /// gives 0; Normal (0) turned counter-clockwise gives 3.
    /// </summary>
    private PageRotate GetRotate(int pageIndex, bool isClockwise)
    {
        int pageRotateIndex = (int)Document.Pages[pageIndex].Rotation;
        if (isClockwise)
        {
            pageRotateIndex++;
            if (pageRotateIndex > 3)
            {
                pageRotateIndex = 0;
            }
        }
        else
        {
            pageRotateIndex--;
            if (pageRotateIndex < 0)
            {
                pageRotateIndex = 3;
            }
        }
        return (PageRotate)pageRotateIndex;
    }

    /// <summary>
    /// Rotation goes through the transaction stack so it can be undone. Layout is refreshed before
    /// the page is scrolled to, and its thumbnail angle is re-read afterwards.
    /// </summary>
    private void PageRotate(int pageIndex, PageRotate rotation)
    {
        PushTransactionAction?.Invoke(new RotatePagesTransaction(new int[] { pageIndex }, rotation));
        UpdateDocLayoutAction?.Invoke();
        PageIndexWithScroll = pageIndex;
        PdfPageThumbnailList[pageIndex].UpdateAngle();
    }

    public bool CanPageRotate(bool isClockwise)
    {
        return Document != null;
    }

    private PDFConverter.Pdf.Wpf.ViewModes _viewMode;

    public PDFConverter.Pdf.Wpf.ViewModes ViewMode
    {
        get => _viewMode;
        set
        {
            _viewMode = value;
            OnPropertyChanged(nameof(ViewMode));
        }
    }

    private bool _isSinglePage;
    private bool _isDoublePage;
    private bool _isContinuousPdfPage;

    public bool IsSinglePage
    {
        get => _isSinglePage;
        set
        {
            _isSinglePage = value;
            OnPropertyChanged(nameof(IsSinglePage));
            UpdatePdfViewMode();
        }
    }

    public bool IsDoublePage
    {
        get => _isDoublePage;
        set
        {
            _isDoublePage = value;
            OnPropertyChanged(nameof(IsDoublePage));
            UpdatePdfViewMode();
        }
    }

    public bool IsContinuousPdfPage
    {
        get => _isContinuousPdfPage;
        set
        {
            _isContinuousPdfPage = value;
            OnPropertyChanged(nameof(IsContinuousPdfPage));
            UpdatePdfViewMode();
        }
    }

    private void UpdatePdfViewMode()
    {
        if (IsSinglePage)
        {
            if (IsContinuousPdfPage)
            {
                ViewMode = PDFConverter.Pdf.Wpf.ViewModes.SingleContinuous;
            }
            else
            {
                ViewMode = PDFConverter.Pdf.Wpf.ViewModes.Single;
            }
        }
        else if (IsDoublePage)
        {
            if (IsContinuousPdfPage)
            {
                ViewMode = PDFConverter.Pdf.Wpf.ViewModes.DoubleContinuous;
            }
            else
            {
                ViewMode = PDFConverter.Pdf.Wpf.ViewModes.Double;
            }
        }
    }

    public double HorizontalOffsetPercentage { get; private set; }

    public double VerticalOffsetPercentage { get; private set; }

    /// <summary>
    /// Restores the saved page first, then the fractional scroll offsets multiplied by the current
    /// extent. Example: 0.25 with extent 8000 scrolls to 2000.
    /// </summary>
    public async void BackToLatestPage()
    {
        try
        {
            using var regKey = Registry.CurrentUser.OpenSubKey("Software");
            using var regkeyMPC = regKey?.OpenSubKey("TalreToPdfConvert");
            using var regKey1 = regkeyMPC?.OpenSubKey("documentLatestPage");
            using var regKey2 = regkeyMPC?.OpenSubKey("documentOffset");
            string str = regKey1?.GetValue(PdfFilePath, string.Empty) as string;
            if (!string.IsNullOrWhiteSpace(str))
            {
                if (int.TryParse(str, out var latestPageIndex))
                {
                    PageIndexWithScroll = latestPageIndex;
                    ScrollToPageAction?.Invoke();
                }
                var str2 = regKey2?.GetValue(PdfFilePath, string.Empty) as string;
                // With no stored offset only the page is restored.
                if (string.IsNullOrEmpty(str2))
                {
                    return;
                }
                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(str2);
                if (jsonObj == null)
                {
                    return;
                }
                if (double.TryParse(jsonObj["HorizontalOffset"].ToString(), out var result))
                {
                    PdfEditor.SetHorizontalOffset(PdfEditor.ExtentWidth * result);
                    HorizontalOffsetPercentage = result;
                }
                if (double.TryParse(jsonObj["VerticalOffset"].ToString(), out var result2))
                {
                    PdfEditor.SetVerticalOffset(PdfEditor.ExtentHeight * result2);
                    VerticalOffsetPercentage = result2;
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }
    }

    public Action PdfEditorFocusAction { get; set; }

    private RelayCommand<KeyEventArgs> _pageTextBoxKeyDownCommand;

    public RelayCommand<KeyEventArgs> PageTextBoxKeyDownCommand => _pageTextBoxKeyDownCommand ??= new RelayCommand<KeyEventArgs>(PageTextBoxKeyDown);

    public void PageTextBoxKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            PdfEditorFocusAction?.Invoke();
        }
    }

    private RelayCommand<KeyEventArgs> _pdfKeyDownCommand;

    public RelayCommand<KeyEventArgs> PdfKeyDownCommand => _pdfKeyDownCommand ??= new RelayCommand<KeyEventArgs>(PdfKeyDown);

    public void PdfKeyDown(KeyEventArgs e)
    {
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            if (e.Key == Key.Z)
            {
                UndoAction?.Invoke();
            }
            else if (e.Key == Key.Y)
            {
                RedoAction?.Invoke();
            }
        }
    }


    private RelayCommand<PDFConverter.Pdf.Wpf.Controls.PdfEditor> _copySelectedTextCommand;

    public RelayCommand<PDFConverter.Pdf.Wpf.Controls.PdfEditor> CopySelectedTextCommand => _copySelectedTextCommand ??= new RelayCommand<PDFConverter.Pdf.Wpf.Controls.PdfEditor>(CopySelectedText);

    public void CopySelectedText(PDFConverter.Pdf.Wpf.Controls.PdfEditor editor)
    {
        var plugin = editor.Plugins.FirstOrDefault(x => x is PdfOneEditPlugin) as PdfOneEditPlugin;
        var text = plugin?.TextAreaEditTool.GetSelectedText();
        if (text is null)
            return;
        Clipboard.SetText(text);
    }

    private RelayCommand<PDFConverter.Pdf.Wpf.Controls.PdfEditor> _pasteCommand;

    public RelayCommand<PDFConverter.Pdf.Wpf.Controls.PdfEditor> PasteCommand => _pasteCommand ??= new RelayCommand<PDFConverter.Pdf.Wpf.Controls.PdfEditor>(PasteCommandHandle);

    private void PasteCommandHandle(PdfEditor pdfEditor)
    {
        var dataObject = Clipboard.GetDataObject();
        if (dataObject == null)
        {
            return;
        }
        if (Clipboard.ContainsImage())
        {
            if (EditModeEx != EditModeEx.TextEdit)
            {
                EditModeEx = EditModeEx.TextEdit;
            }
            TextAreaEditTool.PatseImage(PageIndex);
        }
        if (Clipboard.ContainsText())
        {
            EditModeEx = EditModeEx.TextEdit;
            var text = Clipboard.GetText();
            TextAreaEditTool.PasteText(text);
        }
        // Pasted files are filtered to png, jpg, jpeg and bmp before insertion.
        if (Clipboard.ContainsFileDropList())
        {
            var files = ((string[])dataObject.GetData(DataFormats.FileDrop))
                .Where(fd =>
                {
                    var ext = Path.GetExtension(fd).ToLower();
                    return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp";
                })
                .ToArray();
            if (EditModeEx != EditModeEx.TextEdit)
            {
                EditModeEx = EditModeEx.TextEdit;
            }
            TextAreaEditTool.PatseImages(PageIndex, files);
        }
    }

    private Action<ITransaction> _pushTransactionAction;

    public Action<ITransaction> PushTransactionAction
    {
        get => _pushTransactionAction;
        set => _pushTransactionAction = value;
    }

    /// <summary>
    /// The new blank page copies the size of the page at index. With addAfter it goes one position
    /// later. Example: index 2 with addAfter inserts at 3 using page 2's size.
    /// </summary>
    public void InsertPage(int index, bool addAfter)
    {
        if (Document == null || PushTransactionAction == null)
        {
            return;
        }
        // Out-of-range indices are ignored rather than clamped.
        if (index < 0 || index > Document.Pages.Count - 1)
        {
            return;
        }
        PdfPage page = Document.Pages[index];
        FS_SIZEF pageSize = new FS_SIZEF(page.Width, page.Height);
        if (addAfter)
        {
            index++;
        }
        InsertPageTransaction transaction = new InsertPageTransaction(index, pageSize);
        PushTransactionAction(transaction);
        InsertThumbnailItem(index);
    }

    /// <summary>
    /// Keeps the thumbnail list in step with an inserted page. An index equal to the list length
    /// appends at the end.
    /// </summary>
    private void InsertThumbnailItem(int index)
    {
        PageCount = Document.Pages.Count;
        ImageItem imageItem = new ImageItem(Document.Pages[index]);
        if (index == PdfPageThumbnailList.Count)
        {
            PdfPageThumbnailList.Add(imageItem);
        }
        else
        {
            PdfPageThumbnailList.Insert(index, imageItem);
        }
        SelectedThumbnailItemWithScroll = imageItem;
        // Indices of every item after the insert point have shifted. Each item re-raises PageIndex
        // so bound labels update.
        foreach (var item in PdfPageThumbnailList)
        {
            item.ShowAddPagePopup = false;
            // UI Item代码中绑定的PageIndex
            item.OnPropertyChanged("PageIndex");
        }
    }

    private RelayCommand<int> _insertPageBeforeCommand;

    public RelayCommand<int> InsertPageBeforeCommand => _insertPageBeforeCommand ??= new RelayCommand<int>(index =>
                                                        {
                                                            InsertPage(index, false);
                                                        });

    private RelayCommand<int> _insertPageAfterCommand;

    public RelayCommand<int> InsertPageAfterCommand => _insertPageAfterCommand ??= new RelayCommand<int>(index =>
                                                        {
                                                            InsertPage(index, true);
                                                        });

    /// <summary>
    /// Deletion is refused when only one page is left, so a document never becomes empty through
    /// this path.
    /// </summary>
    public void DeletePage(int index)
    {
        if (Document == null || PushTransactionAction == null)
        {
            return;
        }
        if (Document.Pages.Count == 1)
        {
            return;
        }
        if (index < 0 || index > Document.Pages.Count - 1)
        {
            return;
        }
        DeletePagesTransaction transaction = new DeletePagesTransaction(new int[] { index });
        PushTransactionAction(transaction);
        DeleteThumbnailItem(index);
    }

    /// <summary>
    /// When the deleted page was selected, the selection moves to the page that took its place. If
    /// the last page was removed it moves to the new last page. Otherwise the current selection is
    /// re-applied so the view scrolls to it again.
    /// </summary>
    private void DeleteThumbnailItem(int index)
    {
        PageCount = Document.Pages.Count;

        try
        {
            if (SelectedThumbnailItem.PageIndex == index)
            {
                PdfPageThumbnailList[index].Dispose();
                PdfPageThumbnailList.RemoveAt(index);
                if (index == 0)
                {
                    SelectedThumbnailItemWithScroll = PdfPageThumbnailList.FirstOrDefault();
                }
                else if (index >= PdfPageThumbnailList.Count)
                {
                    SelectedThumbnailItemWithScroll = PdfPageThumbnailList.LastOrDefault();
                }
                else
                {
                    SelectedThumbnailItemWithScroll = PdfPageThumbnailList[index];
                }
            }
            else
            {
                PdfPageThumbnailList[index].Dispose();
                PdfPageThumbnailList.RemoveAt(index);
                SelectedThumbnailItemWithScroll = SelectedThumbnailItemWithScroll;
            }
            foreach (var item in PdfPageThumbnailList)
            {
                item.ShowAddPagePopup = false;
                // UI Item代码中绑定的PageIndex
                item.OnPropertyChanged("PageIndex");
            }
        }
        catch (Exception)
        {
        }
    }
    private RelayCommand<int> _deletePageCommand;

    public RelayCommand<int> DeletePageCommand => _deletePageCommand ??= new RelayCommand<int>(index =>
                                                  {
                                                      DeletePage(index);
                                                  });

    private void TextAreaEditTool_CaretPosChanged(object sender, EventArgs e)
    {
        if (TextAreaEditTool.TryGetCaretTextInfo(out var settings, out var lineSpacing))
        {
            // Caret font names are matched against English family names with spaces removed,
            // ignoring case.
            SelectedFontName = FontNameCollection.FirstOrDefault(p => p.BaseName.Replace(" ", "").Equals(settings.FontName, StringComparison.OrdinalIgnoreCase));
            FontSize = settings.FontSize;
            CharSpacing = settings.CharSpacing ?? 0f;
            IsBold = settings.IsBold.HasValue && settings.IsBold.Value;
            IsItalic = settings.IsItalic.HasValue && settings.IsItalic.Value;
            LineSpacing = lineSpacing ?? 0f;
        }
    }

    private RelayCommand _pdfEditorFocusFocusCommand;

    public RelayCommand PdfEditorFocusCommand => _pdfEditorFocusFocusCommand ??= new RelayCommand(PdfEditorFocus);

    public void PdfEditorFocus()
    {
        PdfEditorFocusAction?.Invoke();
    }
}
