/*
 * Backs a bulk print window. The user picks files in a multi-select dialog, LoadPrintDocumentFunc
 * turns each one into an XPrintDocument, and each document is listed in XBulkPrintList. The
 * selected item (CurrentPrintItem) drives the page preview and the settings panel. Many bound
 * setters push the whole settings state into the current document through SetPrintSettings and
 * then restart a 100 ms DispatcherTimer, so a burst of edits ends in one render of CurrentPageNo
 * into PageImage. Print writes the same settings into each checked document before printing it,
 * once per copy, and Close stops the timer and disposes the listed documents.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Extensions;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.Services;
using PDFConverter.Views.ToolView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using FontFamily = System.Drawing.FontFamily;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace PDFConverter.Controls.Print;

/// <summary>
/// ObservableObject supplies OnPropertyChanged. Most setters here raise it by name and then start
/// further work: re-rendering, re-reading printer capabilities or recomputing the layout.
/// </summary>
public class XBulkPrintWindowVm : ObservableObject
{
    /// <summary>
    /// Passed unchanged to the open-file dialog. With the default, any file can be picked, and
    /// whether it loads is decided only by LoadPrintDocumentFunc.
    /// </summary>
    public string Filter { get; set; } = "All Files|*.*";

    private bool _showPreviewImage;
    private ICommand _showPreviewImageCommand;
    private ImageSource _previewImage;
    /// <summary>
    /// Each command field is created on the first read of its property through ??=. Every read
    /// therefore returns the same instance, so NotifyCanExecuteChanged calls reach the controls
    /// bound to it.
    /// </summary>
    private RelayCommand _previewPreviousPageCommand;
    private RelayCommand _previewNextPageCommand;
    /// <summary>
    /// Page number shown in the enlarged preview. It is kept apart from CurrentPageNo, so paging
    /// the enlarged preview leaves the main preview and the CurrentPage print range alone.
    /// </summary>
    private int _previewImageIndex;
    private ICommand _previewImageFocusCommand;
    /// <summary>
    /// Backing field for CurrentPrintItem. Code that must not trigger the setter's switching logic
    /// reads it directly.
    /// </summary>
    private XBulkPrintListItem _currentPrintItem;
    private RelayCommand _openFileDialogCommand;
    private RelayCommand<XBulkPrintListItem> _removePrintItemCommand;
    private RelayCommand _removeCheckedPrintItemsCommand;

    /// <summary>
    /// Its CollectionChanged is hooked in the constructor so that adding or removing files can
    /// reset PrintRange.
    /// </summary>
    public XBulkPrintList XBulkPrintList { get; } = new XBulkPrintList();
    /// <summary>
    /// Filled only once, by TryInitPrinterCollection, the first time a current item is set while
    /// the list is still empty.
    /// </summary>
    public ObservableCollection<string> PrinterCollection { get; } = [];
    /// <summary>
    /// Cleared and refilled from the current document's PrinterSettings.PaperSizes each time
    /// SelectedPrinter is assigned.
    /// </summary>
    public ObservableCollection<PaperSize> PaperSizeCollection { get; } = [];
    /// <summary>
    /// The three fixed duplex choices. TryInitDuplex selects the first one, Simplex, when the
    /// printer can duplex and nothing is selected yet.
    /// </summary>
    public ObservableCollection<DuplexItem> DuplexCollection { get; } =
    [
        new DuplexItem() { Value = Duplex.Simplex },
        new DuplexItem() { Value = Duplex.Vertical },
        new DuplexItem() { Value = Duplex.Horizontal },
    ];

    /// <summary>
    /// Any property change on it re-renders the preview through Margin_PropertyChanged.
    /// SetPrintSettings uses it only while MarginEnabled is true.
    /// </summary>
    public PrintAreaMargin Margin { get; } = new PrintAreaMargin();
    /// <summary>
    /// The constructor replaces it with the preset layout counts. The last entry matches no case in
    /// the ArrangementPageNumber switch, so choosing it enables manual Row and Column input.
    /// </summary>
    public ObservableCollection<string> PageNumbers { get; set; } = [];

    /// <summary>
    /// The handlers are attached before ArrangementPageNumber is set. That assignment runs the
    /// layout switch, so with no document loaded yet it sets Column 2 and Row 1.
    /// </summary>
    public XBulkPrintWindowVm()
    {
        XBulkPrintList.CollectionChanged += XBulkPrintList_CollectionChanged;
        Margin.PropertyChanged += Margin_PropertyChanged;
        PageNumbers = new ObservableCollection<string>() { "2", "4", "6", "9", "16", "自定义" };
        // This also runs UpdateAndSetting once. With no current item, that sets the page fields to
        // 0 and schedules a render, which then clears PageImage.
        ArrangementPageNumber = "2";
    }

    /// <summary>
    /// Runs on every add, remove or clear of the file list.
    /// </summary>
    private void XBulkPrintList_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // With two or more files the range is forced back to AllPages. Page-number ranges and the
        // current page are only read from the current document, yet Print applies them to every
        // checked document.
        if (XBulkPrintList.Count > 1 && PrintRange != XPrintRange.AllPages)
        {
            PrintRange = XPrintRange.AllPages;
        }
    }

    /// <summary>
    /// Set by the window itself; PreviewImageFocus only reaches its previewImage element through
    /// this reference.
    /// </summary>
    public XBulkPrintWindow? View { get; set; }

    /// <summary>
    /// Enabled only while PreviewImageIndex is above 1. The PreviewImageIndex setter re-queries
    /// this after every change.
    /// </summary>
    public RelayCommand PreviewPreviousPageCommand => _previewPreviousPageCommand ??=
        new RelayCommand(PreviewPreviousPageCommandHander, CanPreviewPreviousePage);

    private bool CanPreviewPreviousePage()
    {
        return PreviewImageIndex > 1;
    }

    private void PreviewPreviousPageCommandHander()
    {
        PreviewImageIndex--;
    }

    public RelayCommand PreviewNextPageCommand => _previewNextPageCommand ??=
new RelayCommand(PreviewNextPageCommandHander, CanPreviewNextPage);

    /// <summary>
    /// If no item is current, the comparison with a null MaxPrintNo is false, so the command stays
    /// disabled.
    /// </summary>
    private bool CanPreviewNextPage()
    {
        return PreviewImageIndex < _currentPrintItem?.Document.MaxPrintNo;
    }

    private void PreviewNextPageCommandHander()
    {
        PreviewImageIndex++;
    }

    public ICommand ShowPreviewImageCommand => _showPreviewImageCommand ??=
        new RelayCommand<UIElement>(ShowPreviewImageCommandHandler);

    /// <summary>
    /// Opens the enlarged preview on the page shown in the main preview. Setting PreviewImageIndex
    /// renders that page right away, with no timer delay, before the overlay becomes visible.
    /// </summary>
    private void ShowPreviewImageCommandHandler(UIElement? uIElement)
    {
        PreviewImageIndex = CurrentPageNo;
        ShowPreviewImage = true;
        if (uIElement != null)
        {
            // The element is made focusable before Keyboard.Focus, because WPF does not move
            // keyboard focus to an element whose Focusable is false.
            uIElement.Focusable = true;
            Keyboard.Focus(uIElement);
        }
    }

    public ICommand HidePreviewImageCommand => _hidePreviewImageCommand ??=
        new RelayCommand(HidePreviewImageCommandHander);

    /// <summary>
    /// Dropping PreviewImage releases the enlarged bitmap. The next show renders it again from
    /// CurrentPageNo.
    /// </summary>
    private void HidePreviewImageCommandHander()
    {
        ShowPreviewImage = false;
        PreviewImage = null;
    }

    private ICommand? _hidePreviewImageCommand;

    public bool ShowPreviewImage
    {
        get
        {
            return _showPreviewImage;
        }
        set
        {
            _showPreviewImage = value;
            OnPropertyChanged(nameof(ShowPreviewImage));
        }
    }

    public int PreviewImageIndex
    {
        get
        {
            return _previewImageIndex;
        }
        // Setting this value refreshes the enabled state of both preview paging commands and then
        // renders the page synchronously on the calling thread. The PropertyChanged event is
        // raised only after the new image has been assigned.
        set
        {
            _previewImageIndex = value;
            PreviewPreviousPageCommand.NotifyCanExecuteChanged();
            PreviewNextPageCommand.NotifyCanExecuteChanged();
            RenderingPreview(_currentPrintItem?.Document);
            OnPropertyChanged(nameof(PreviewImageIndex));
        }
    }

    /// <summary>
    /// Renders one page of the document to a System.Drawing image and converts it to a WPF
    /// BitmapFrame through an in-memory PNG. With no document, the previous PreviewImage is left in
    /// place.
    /// </summary>
    private void RenderingPreview(XPrintDocument document)
    {
        if (document == null) { return; }
        using MemoryStream ms = new MemoryStream();
        using Image image = document.RenderPreviewImage(PreviewImageIndex);
        image.Save(ms, ImageFormat.Png);
        // The stream is rewound after Save. Without this, BitmapFrame.Create would start reading
        // at the end of the PNG data.
        ms.Position = 0;
        // BitmapCacheOption.OnLoad decodes the whole stream while the frame is being created, so
        // the MemoryStream and the GDI+ image can be disposed when the method returns.
        PreviewImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
    }

    public ImageSource PreviewImage
    {
        get
        {
            return _previewImage;
        }
        set
        {
            _previewImage = value;
            OnPropertyChanged("PreviewImage");
        }
    }

    public ICommand PreviewImageFocusCommand
    {
        get
        {
            return _previewImageFocusCommand ??= new RelayCommand(PreviewImageFocus);
        }
    }

    public void PreviewImageFocus()
    {
        View?.previewImage.Focus();
    }

    /// <summary>
    /// Must be assigned before OpenFileDialog does anything. Returning null for a path makes that
    /// file be skipped without a message.
    /// </summary>
    public Func<string, XPrintDocument?> LoadPrintDocumentFunc { get; set; }

    public XBulkPrintListItem CurrentPrintItem
    {
        get
        {
            return _currentPrintItem;
        }
        // Order matters here. The current UI settings, including CurrentPageNo, are first written
        // into the outgoing document. Then the page bounds and CurrentPageNo are read from the
        // incoming document's CurrentPrintNo. The settings are then pushed into the incoming
        // document and the page info is recalculated, because CalcPrintNoInfo may give a different
        // MaxPrintNo once Row, Column and PrintMode are applied.
        set
        {
            SetPrintSettings(_currentPrintItem?.Document);
            _currentPrintItem = value;
            OnPropertyChanged("CurrentPrintItem");
            UpdateUIPageNoInfo(_currentPrintItem?.Document);
            SetPrintSettings(_currentPrintItem?.Document);
            UpdateUIPageNoInfo(_currentPrintItem?.Document);
            // CurrentPageNo may keep its old value, so its setter may not run; the paging commands
            // are refreshed here explicitly.
            PreviousPageCommand.NotifyCanExecuteChanged();
            NextPageCommand.NotifyCanExecuteChanged();
            // Only fills the printer list the first time. Later documents keep whichever printer
            // is already selected.
            TryInitPrinterCollection(_currentPrintItem?.Document);
        }
    }

    public RelayCommand OpenFileDialogCommand =>
        _openFileDialogCommand ??= new RelayCommand(OpenFileDialog);

    /// <summary>
    /// Adds every picked file that is not listed yet. A cancelled dialog or an empty selection
    /// leaves the list unchanged.
    /// </summary>
    public void OpenFileDialog()
    {
        if (LoadPrintDocumentFunc == null)
        {
            return;
        }
        var openFileDialog = new Microsoft.Win32.OpenFileDialog();
        openFileDialog.Filter = Filter;
        openFileDialog.Multiselect = true;
        if (openFileDialog.ShowDialog() != true || openFileDialog.FileNames?.Count() < 1)
        {
            return;
        }
        foreach (var fullFileName in openFileDialog.FileNames)
        {
            // Paths are compared without regard to case. Picking a file that is already listed,
            // for example the same path with different capitals, is ignored.
            if (!XBulkPrintList.Any(p => p.FullFileName?.Equals(fullFileName, StringComparison.OrdinalIgnoreCase) ?? false))
            {
                // A load that throws is swallowed, and the loop continues with the next picked
                // file.
                try
                {
                    XPrintDocument? document = LoadPrintDocumentFunc(fullFileName);
                    if (document == null)
                    {
                        continue;
                    }
                    XBulkPrintList.Add(new XBulkPrintListItem()
                    {
                        FullFileName = fullFileName,
                        Document = document,
                        IsChecked = true,
                    });
                    // Only the first successfully added file becomes current. Later additions
                    // leave the selection where it is.
                    if (CurrentPrintItem == null)
                    {
                        CurrentPrintItem = XBulkPrintList.FirstOrDefault();
                    }
                }
                catch
                {
                }
            }
        }
    }

    public RelayCommand<XBulkPrintListItem?> RemovePrintItemCommand =>
        _removePrintItemCommand ??= new RelayCommand<XBulkPrintListItem?>(RemovePrintItem);

    /// <summary>
    /// Removes one listed item and disposes its document. The current selection moves to the first
    /// remaining item.
    /// </summary>
    public void RemovePrintItem(XBulkPrintListItem? item)
    {
        if (item == null)
        {
            return;
        }
        // The selection is cleared before Dispose. The CurrentPrintItem setter writes settings
        // into the outgoing document, so it must still be alive when that happens.
        if (CurrentPrintItem == item)
        {
            CurrentPrintItem = null;
        }
        XBulkPrintList.Remove(item);
        item.Dispose();
        // When the removed item was not current, the selection stays. When the list is now empty,
        // FirstOrDefault gives null and the page fields reset to 0.
        if (CurrentPrintItem == null)
        {
            CurrentPrintItem = XBulkPrintList.FirstOrDefault();
        }
    }

    public RelayCommand RemoveCheckedPrintItemsCommand =>
        _removeCheckedPrintItemsCommand ??= new RelayCommand(RemoveCheckedPrintItems);

    public void RemoveCheckedPrintItems()
    {
        // ToArray takes a snapshot, so removing items inside the loop does not change the sequence
        // being enumerated.
        var deleteItems = XBulkPrintList.Where(p => p.IsChecked).ToArray();
        if (deleteItems.Count() == 0)
        {
            return;
        }
        foreach (var item in deleteItems)
        {
            if (CurrentPrintItem == item)
            {
                CurrentPrintItem = null;
            }
            XBulkPrintList.Remove(item);
            item.Dispose();
        }
        if (CurrentPrintItem == null)
        {
            CurrentPrintItem = XBulkPrintList.FirstOrDefault();
        }
    }

    private int _currentPageNo = 0;

    public int CurrentPageNo
    {
        get
        {
            return _currentPageNo;
        }
        // Clamped first to at least 1 and then to at most MaximumPage. For example, with
        // MaximumPage 5, setting 9 stores 5 and setting 0 stores 1. When MaximumPage is 0 (no
        // document), any value ends as 0.
        set
        {
            _currentPageNo = value;
            if (_currentPageNo < 1)
            {
                _currentPageNo = 1;
            }
            if (_currentPageNo > MaximumPage)
            {
                _currentPageNo = MaximumPage;
            }
            OnPropertyChanged("CurrentPageNo");
            PreviousPageCommand.NotifyCanExecuteChanged();
            NextPageCommand.NotifyCanExecuteChanged();
            // Changing the page re-renders the main preview. It also writes the new page into the
            // current document's CurrentPrintNo through SetPrintSettings.
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private string _selectedPrinter;

    public string SelectedPrinter
    {
        get
        {
            return _selectedPrinter;
        }
        // Each printer change re-reads the paper sizes, color support and duplex ability from the
        // current document's PrinterSettings. With no current item, color and duplex are switched
        // off and the paper list is left as it was.
        set
        {
            _selectedPrinter = value;
            OnPropertyChanged("SelectedPrinter");
            TryInitPaperSizeCollection(CurrentPrintItem?.Document);
            TryInitSupportColor(CurrentPrintItem?.Document);
            TryInitDuplex(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Print repeats each checked document Copies times and sets PrinterSettings.Copies to 1, so
    /// the value 0 prints nothing.
    /// </summary>
    private short _copies;

    public short Copies
    {
        get
        {
            return _copies;
        }
        set
        {
            _copies = value;
            OnPropertyChanged("Copies");
        }
    }

    /// <summary>
    /// Lowest page of the current document, taken from MinPrintNo by UpdateUIPageNoInfo. The
    /// SomePages text is clamped to it.
    /// </summary>
    private int _minimumPage = 0;

    public int MinimumPage
    {
        get
        {
            return _minimumPage;
        }
        set
        {
            _minimumPage = value;
            OnPropertyChanged("MinimumPage");
        }
    }

    /// <summary>
    /// Highest page of the current document, taken from MaxPrintNo. It is the upper bound for
    /// CurrentPageNo, NextPage and the SomePages text.
    /// </summary>
    private int _maximumPage = 0;

    public int MaximumPage
    {
        get
        {
            return _maximumPage;
        }
        set
        {
            _maximumPage = value;
            OnPropertyChanged("MaximumPage");
        }
    }

    private XPrintPaperOrientation _printPaperOrientation = XPrintPaperOrientation.Vertical;

    public XPrintPaperOrientation PrintPaperOrientation
    {
        get
        {
            return _printPaperOrientation;
        }
        // Mapped to DefaultPageSettings.Landscape in SetPrintSettings; each change schedules a
        // preview render.
        set
        {
            _printPaperOrientation = value;
            OnPropertyChanged("PrintPaperOrientation");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private XPrintRange _printRange = XPrintRange.AllPages;

    public XPrintRange PrintRange
    {
        get
        {
            return _printRange;
        }
        // The setter only stores the value and notifies. The new range reaches a document the next
        // time SetPrintSettings runs, for example on a render or on Print.
        set
        {
            _printRange = value;
            OnPropertyChanged("PrintRange");
        }
    }

    private string? _printRangeSomePagesText = null;

    public string? PrintRangeSomePagesText
    {
        get
        {
            return _printRangeSomePagesText;
        }
        // Validates and normalises the typed range. An odd pattern such as "3-7", with letters or
        // spaces rejected, is then clamped into MinimumPage..MaximumPage. For example, with pages
        // 1..10, "0-12" becomes "1-10" and "12" becomes "10". A null value makes Regex.IsMatch
        // throw, and the catch sets the error flag.
        set
        {
            _printRangeSomePagesText = value;
            try
            {
                PrintRangeSomePagesTextError = !Regex.IsMatch(_printRangeSomePagesText, @"(^([0-9]+)(-)([0-9]+)$)|(^[0-9]+$)");
                if (!PrintRangeSomePagesTextError)
                {
                    // GetPrintRange parses the stored text only while PrintRange is SomePages. In
                    // the other modes it returns that mode's range instead, and the clamping below
                    // works on that.
                    GetPrintRange(CurrentPrintItem?.Document, out int fromPage, out int toPage);
                    bool isChanged = false;
                    if (fromPage < MinimumPage)
                    {
                        fromPage = MinimumPage;
                        isChanged = true;
                    }
                    if (fromPage > MaximumPage)
                    {
                        fromPage = MaximumPage;
                        isChanged = true;
                    }
                    if (toPage < MinimumPage)
                    {
                        toPage = MinimumPage;
                        isChanged = true;
                    }
                    if (toPage > MaximumPage)
                    {
                        toPage = MaximumPage;
                        isChanged = true;
                    }
                    // A reversed range such as "7-3" is marked as an error. It is left as typed,
                    // because none of the clamps above changed it.
                    if (toPage < fromPage)
                    {
                        PrintRangeSomePagesTextError = true;
                    }
                    // A corrected value is written to the backing field without going through this
                    // setter again. The notification below then pushes the corrected text back to
                    // the bound control.
                    if (isChanged)
                    {
                        if (toPage == fromPage)
                        {
                            _printRangeSomePagesText = toPage.ToString();
                        }
                        else
                        {
                            _printRangeSomePagesText = $"{fromPage}-{toPage}";
                        }
                    }
                }
            }
            catch
            {
                PrintRangeSomePagesTextError = true;
            }
            OnPropertyChanged("PrintRangeSomePagesText");
        }
    }

    private bool _printRangeSomePagesTextError = false;

    /// <summary>
    /// Set by the PrintRangeSomePagesText setter. The flag does not stop GetPrintRange from parsing
    /// the text.
    /// </summary>
    public bool PrintRangeSomePagesTextError
    {
        get
        {
            return _printRangeSomePagesTextError;
        }
        set
        {
            _printRangeSomePagesTextError = value;
            OnPropertyChanged("PrintRangeSomePagesTextError");
        }
    }

    private System.Drawing.Printing.PaperSize? _selectedPaperSize = null;

    public System.Drawing.Printing.PaperSize? SelectedPaperSize
    {
        get
        {
            return _selectedPaperSize;
        }
        // Changing the paper size re-renders. SetPrintSettings also derives
        // PrinterSettingsCache.Bounds from the new size.
        set
        {
            _selectedPaperSize = value;
            OnPropertyChanged("SelectedPaperSize");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private DuplexItem? _selectDuplex = null;

    public DuplexItem? SelectedDuplex
    {
        get
        {
            return _selectDuplex;
        }
        // Used only when CanDuplex is true; otherwise SetPrintSettings leaves the document's
        // Duplex untouched.
        set
        {
            _selectDuplex = value;
            OnPropertyChanged("SelectedDuplex");
        }
    }

    private bool _canDuplex = false;

    public bool CanDuplex
    {
        get
        {
            return _canDuplex;
        }
        // Set only by TryInitDuplex from the current document's PrinterSettings.CanDuplex.
        set
        {
            _canDuplex = value;
            OnPropertyChanged("CanDuplex");
        }
    }

    private bool _marginEnabled = false;

    public bool MarginEnabled
    {
        get => _marginEnabled;
        // When disabled, SetPrintSettings writes all-zero Margins. The values in Margin are kept
        // for when it is enabled again.
        set
        {
            _marginEnabled = value;
            OnPropertyChanged("MarginEnabled");
            TryRenderPageImageAsyncAndSetting(_currentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Any margin field change schedules a render, which also writes the margins into the document.
    /// Nothing happens while no item is current.
    /// </summary>
    private void Margin_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (_currentPrintItem?.Document == null)
        {
            return;
        }
        var document = _currentPrintItem.Document;
        TryRenderPageImageAsyncAndSetting(document);
    }

    /// <summary>
    /// Copies the UI state into one document: page, layout, color, printer, paper, orientation,
    /// range, margins, duplex and watermark. It is called before rendering, on switching items and
    /// before printing each document. A null document is ignored.
    /// </summary>
    private void SetPrintSettings(XPrintDocument? document)
    {
        if (document == null)
        {
            return;
        }
        document.CurrentPrintNo = CurrentPageNo;
        document.XPrintSettings.PrintMode = PrintMode;
        document.XPrintSettings.Row = Row;
        document.XPrintSettings.Column = Column;
        document.XPrintSettings.PageOrder = PageOrder;
        document.XPrintSettings.AutoRotation = AutoRotation;
        document.DefaultPageSettings.Color = !BlackWhitePrint;
        // Always 1, because Print produces copies by calling Document.Print repeatedly.
        document.PrinterSettings.Copies = 1;
        document.PrinterSettings.PrinterName = SelectedPrinter;
        document.DefaultPageSettings.PaperSize = SelectedPaperSize;
        document.DefaultPageSettings.Landscape = PrintPaperOrientation == XPrintPaperOrientation.Horizontal;
        // Read after PaperSize and Landscape are assigned, because DefaultPageSettings.Bounds is
        // computed from both.
        document.PrinterSettingsCache.Bounds = document.DefaultPageSettings.Bounds;
        switch (PrintRange)
        {
            case XPrintRange.AllPages:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.AllPages;
                break;

            case XPrintRange.SomePages:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.SomePages;
                break;

            case XPrintRange.CurrentPage:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.CurrentPage;
                break;

            // Any unexpected XPrintRange value falls back to printing the current page.
            default:
                document.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.CurrentPage;
                break;
        }

        GetPrintRange(document, out int fromPage, out int toPage);
        document.PrinterSettings.FromPage = fromPage;
        document.PrinterSettings.ToPage = toPage;
        if (MarginEnabled)
        {
            document.DefaultPageSettings.Margins = Margin.ToDocumentPrintMargin();
        }
        else
        {
            document.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
        }
        if (CanDuplex && SelectedDuplex != null)
        {
            document.PrinterSettings.Duplex = SelectedDuplex.Value;
        }
        document.WatermarkSettings.DrawWatermarkEnabled = WatermarkEnabled;
        document.WatermarkSettings.Text = WatermarkText;
        // CurrentFont and FontBrush build a new Font and SolidBrush on every read, so each call
        // assigns fresh objects.
        document.WatermarkSettings.Font = CurrentFont;
        document.WatermarkSettings.Angle = WatermarkAngle;
        document.WatermarkSettings.VGap = VGap;
        document.WatermarkSettings.HGap = HGap;
        document.WatermarkSettings.Brush = FontBrush;
        document.WatermarkSettings.Dock = WatermarkDock;
    }

    /// <summary>
    /// Recalculates the print pages of the document and copies them into the bound page fields.
    /// MaximumPage is set before CurrentPageNo so that the clamp uses the new bound. The SomePages
    /// text is reset to the full range, for example "1-8".
    /// </summary>
    private void UpdateUIPageNoInfo(XPrintDocument? document)
    {
        if (document == null)
        {
            // With no document, every page field is 0, and the range text becomes "0-0".
            MaximumPage = 0;
            MinimumPage = 0;
            CurrentPageNo = 0;
            PrintRangeSomePagesText = $"{MinimumPage}-{MaximumPage}";
            return;
        }
        document.CalcPrintNoInfo();
        MaximumPage = document.MaxPrintNo;
        MinimumPage = document.MinPrintNo;
        CurrentPageNo = document.CurrentPrintNo;
        PrintRangeSomePagesText = $"{MinimumPage}-{MaximumPage}";
    }

    /// <summary>
    /// Produces the FromPage and ToPage values that SetPrintSettings writes into PrinterSettings.
    /// With no document, or an unknown range mode, both are 1.
    /// </summary>
    private void GetPrintRange(XPrintDocument? document, out int fromPage, out int toPage)
    {
        if (document == null)
        {
            fromPage = 1;
            toPage = 1;
            return;
        }
        if (PrintRange == XPrintRange.AllPages)
        {
            fromPage = document.MinPrintNo;
            toPage = document.MaxPrintNo;
        }
        else if (PrintRange == XPrintRange.SomePages)
        {
            try
            {
                // "3-7" gives 3 and 7, and "4" gives 4 and 4. With more than one dash, only the
                // first two parts are used. A null text or an unparsable number falls back to 1
                // and 1 through the catch.
                var array = PrintRangeSomePagesText.Split('-');
                if (array.Length == 1)
                {
                    fromPage = int.Parse(array[0]);
                    toPage = int.Parse(array[0]);
                }
                else
                {
                    fromPage = int.Parse(array[0]);
                    toPage = int.Parse(array[1]);
                }
            }
            catch
            {
                fromPage = 1;
                toPage = 1;
            }
        }
        else if (PrintRange == XPrintRange.CurrentPage)
        {
            fromPage = CurrentPageNo;
            toPage = CurrentPageNo;
        }
        else
        {
            fromPage = 1;
            toPage = 1;
        }
    }

    /// <summary>
    /// Printer name of the first document handed to TryInitPrinterCollection; it is preferred when
    /// the printer list is filled.
    /// </summary>
    private string? _defaultPrinter = null;

    private void TryInitPrinterCollection(XPrintDocument? document = null)
    {
        // Once the printer list has entries, this never runs again, so installed printers are
        // enumerated only once per window.
        if (PrinterCollection.Count > 0)
        {
            return;
        }
        try
        {
            if (document != null)
            {
                // The defaults are captured before the list is filled. Setting SelectedPrinter
                // below immediately reads the paper sizes, and that uses _defaultPaperSize.
                _defaultPrinter = document.PrinterSettings.PrinterName;
                _defaultPaperSize = document.DefaultPageSettings.PaperSize;
            }
            PrinterCollection.Clear();
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                // One printer name given by this fixed string is left out of the list.
                if ("导出为WPS PDF".Equals(printerName))
                {
                    continue;
                }
                PrinterCollection.Add(printerName);
            }
            if (!string.IsNullOrWhiteSpace(_defaultPrinter))
            {
                SelectedPrinter = PrinterCollection.FirstOrDefault(p => p == _defaultPrinter);
            }
            // Falls back to the first installed printer when no default was captured or it is not
            // installed. With no printers at all, the selection stays null.
            if (SelectedPrinter == null)
            {
                SelectedPrinter = PrinterCollection.FirstOrDefault();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Paper size of the first document handed to TryInitPrinterCollection; it is matched by Kind
    /// against each printer's list.
    /// </summary>
    private PaperSize? _defaultPaperSize;

    private void TryInitPaperSizeCollection(XPrintDocument? document)
    {
        if (document == null)
        {
            return;
        }
        try
        {
            PaperSizeCollection.Clear();
            foreach (PaperSize item in document.PrinterSettings.PaperSizes)
            {
                PaperSizeCollection.Add(item);
            }
            if (_defaultPaperSize != null)
            {
                // Matching is by PaperSize.Kind rather than by instance, because each printer
                // supplies its own PaperSize objects. If there is no match, the first listed size
                // is used.
                SelectedPaperSize = PaperSizeCollection.FirstOrDefault(p => p.Kind == _defaultPaperSize.Kind);
            }
            if (SelectedPaperSize == null)
            {
                SelectedPaperSize = PaperSizeCollection.FirstOrDefault();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// The black-and-white option is offered only when the printer reports SupportsColor. With no
    /// document, it is hidden.
    /// </summary>
    private void TryInitSupportColor(XPrintDocument? document)
    {
        if (document == null)
        {
            IsSupportBlackWhitePrint = false;
            return;
        }
        IsSupportBlackWhitePrint = document.PrinterSettings.SupportsColor;
    }

    /// <summary>
    /// A printer that cannot duplex, or no document at all, disables the duplex choice. An earlier
    /// selection is kept for a later printer that can duplex.
    /// </summary>
    private void TryInitDuplex(XPrintDocument? document)
    {
        if (document?.PrinterSettings.CanDuplex != true)
        {
            CanDuplex = false;
            return;
        }
        CanDuplex = true;
        if (SelectedDuplex == null)
        {
            SelectedDuplex = DuplexCollection.FirstOrDefault();
        }
    }

    //排列方式
    private XPrintPageOrder _pageOrder = XPrintPageOrder.Horizontal;

    /// <summary>
    /// Sends the page order into the document settings and re-runs the layout and render through
    /// UpdateAndSetting.
    /// </summary>
    public XPrintPageOrder PageOrder
    {
        get
        {
            return _pageOrder;
        }
        set
        {
            _pageOrder = value;
            OnPropertyChanged("PageOrder");
            UpdateAndSetting();
        }
    }

    private string? _arrangementPageNumber;

    public string? ArrangementPageNumber
    {
        get
        {
            return _arrangementPageNumber;
        }
        // Maps a preset count to a grid. For example, "6" gives 2 columns by 3 rows when
        // AllHorizontalPage() is true for the current document, and 3 by 2 otherwise. "4", "9" and
        // "16" give square grids.
        set
        {
            _arrangementPageNumber = value;
            // Manual mode is switched off first, so the preset Column and Row assignments below do
            // not each run UpdateAndSetting. It runs once at the end of the setter.
            EnableColumnRow = false;
            bool isFirstPageHorizontal = _currentPrintItem?.Document.AllHorizontalPage() == true;
            switch (_arrangementPageNumber)
            {
                case "2":
                    if (isFirstPageHorizontal)
                    {
                        Column = 1;
                        Row = 2;
                    }
                    else
                    {
                        Column = 2;
                        Row = 1;
                    }
                    break;
                case "4":
                    Column = 2;
                    Row = 2;
                    break;
                case "6":
                    if (isFirstPageHorizontal)
                    {
                        Column = 2;
                        Row = 3;
                    }
                    else
                    {
                        Column = 3;
                        Row = 2;
                    }
                    break;
                case "9":
                    Column = 3;
                    Row = 3;
                    break;
                case "16":
                    Column = 4;
                    Row = 4;
                    break;
                // Any value that is not a preset, including the custom entry, keeps the current
                // Column and Row and switches on manual mode, in which editing either one re-runs
                // the layout.
                default:
                    EnableColumnRow = true;
                    break;
            }
            OnPropertyChanged("ArrangementPageNumber");
            UpdateAndSetting();
        }
    }

    /// <summary>
    /// Shared refresh for layout changes. It first picks the orientation (auto-rotation in
    /// multi-page layout, always vertical in Invoice mode), then writes the settings, recalculates
    /// the page count and schedules a render.
    /// </summary>
    private void UpdateAndSetting()
    {
        if (AutoRotation && ShowOnePageMultipleLine)
        {
            RotationPreviewPage();
        }
        if (PrintMode == XPrintMode.Invoice)
        {
            PrintPaperOrientation = XPrintPaperOrientation.Vertical;
        }
        SetPrintSettings(_currentPrintItem?.Document);
        UpdateUIPageNoInfo(_currentPrintItem?.Document);
        TryRenderPageImageAsyncAndSetting(_currentPrintItem?.Document);
    }

    /// <summary>
    /// 预览页自动转换方向
    /// </summary>
    private void RotationPreviewPage()
    {
        // Looks at the pages that would share the current sheet, starting at CurrentPageNo and
        // stopping at MaxPrintNo, to decide the paper orientation for the grid.
        var hasHorizontal = false;
        var hasImage = false;

        // One sheet holds Row times Column pages. For example, a 2-by-2 grid checks 4 pages from
        // CurrentPageNo onward.
        var count = Row * Column;
        for (int i = 0; i < count; i++)
        {
            if (CurrentPageNo + i > _currentPrintItem?.Document.MaxPrintNo)
            {
                break;
            }
            hasHorizontal = hasHorizontal || _currentPrintItem?.Document.IsHorizontalPage(CurrentPageNo + i) == true;
        }
        for (int i = 0; i < count; i++)
        {
            if (CurrentPageNo + i > _currentPrintItem?.Document.MaxPrintNo)
            {
                break;
            }
            hasImage = hasImage || _currentPrintItem?.Document.IsImagePage(CurrentPageNo + i) == true;
        }
        var isHorizontalFirstPage = _currentPrintItem?.Document.AllHorizontalPage();

        // If any scanned page is an image page, or none is horizontal, wide grids (fewer rows than
        // columns) go horizontal. For example, 1 row by 2 columns gives Horizontal and 2 by 2
        // gives Vertical.
        if (hasImage || !hasHorizontal)
        {
            if (Row < Column)
            {
                PrintPaperOrientation = XPrintPaperOrientation.Horizontal;
            }
            else
            {
                PrintPaperOrientation = XPrintPaperOrientation.Vertical;
            }
        }
        else
        {
            //有横页
            if (hasHorizontal && Row <= Column)
            {
                PrintPaperOrientation = XPrintPaperOrientation.Horizontal;
            }
            else if (isHorizontalFirstPage == true && Row < Column)
            {
                PrintPaperOrientation = XPrintPaperOrientation.Horizontal;
            }
            else
            {
                PrintPaperOrientation = XPrintPaperOrientation.Vertical;
            }
        }
    }

    private bool _autoRotation = true;

    public bool AutoRotation
    {
        get
        {
            return _autoRotation;
        }
        // Re-runs the layout, so turning it on can change PrintPaperOrientation immediately when
        // the multi-page layout is active.
        set
        {
            _autoRotation = value;
            OnPropertyChanged("AutoRotation");
            UpdateAndSetting();
        }
    }

    private int _column = 0;

    public int Column
    {
        get
        {
            return _column;
        }
        // In preset mode, the ArrangementPageNumber setter assigns this and runs the refresh
        // itself. Only in manual mode does a change run UpdateAndSetting directly.
        set
        {
            _column = value;
            OnPropertyChanged("Column");
            if (EnableColumnRow)
            {
                UpdateAndSetting();
            }
        }
    }

    private int _row = 0;

    public int Row
    {
        get
        {
            return _row;
        }
        // Same rule as Column: it refreshes on its own only in manual mode.
        set
        {
            _row = value;
            OnPropertyChanged("Row");
            if (EnableColumnRow)
            {
                UpdateAndSetting();
            }
        }
    }

    private bool _enableColumnRow = false;

    public bool EnableColumnRow
    {
        get
        {
            return _enableColumnRow;
        }
        // Turned on only by the non-preset branch of ArrangementPageNumber, and off again on every
        // preset choice.
        set
        {
            _enableColumnRow = value;
            OnPropertyChanged("EnableColumnRow");
        }
    }

    private bool _showOnePageMultipleLine = false;

    public bool ShowOnePageMultipleLine
    {
        get
        {
            return _showOnePageMultipleLine;
        }
        // Every assignment resets the layout to the "2" preset, which recomputes Row and Column
        // and runs UpdateAndSetting. The PrintMode setter assigns it on every mode change.
        set
        {
            _showOnePageMultipleLine = value;
            OnPropertyChanged("ShowOnePageMultipleLine");
            ArrangementPageNumber = "2";
        }
    }

    private bool _blackWhitePrint = false;

    public bool BlackWhitePrint
    {
        get
        {
            return _blackWhitePrint;
        }
        // SetPrintSettings maps it to DefaultPageSettings.Color = false; each change schedules a
        // render.
        set
        {
            _blackWhitePrint = value;
            OnPropertyChanged("BlackWhitePrint");
            TryRenderPageImageAsyncAndSetting(_currentPrintItem?.Document);
        }
    }

    private bool _isSupportBlackWhitePrint = false;

    public bool IsSupportBlackWhitePrint
    {
        get
        {
            return _isSupportBlackWhitePrint;
        }
        // Set by TryInitSupportColor from the selected printer's SupportsColor.
        set
        {
            _isSupportBlackWhitePrint = value;
            OnPropertyChanged("IsSupportBlackWhitePrint");
        }
    }

    /// <summary>
    /// Orientation saved while Invoice mode is active. UpdateAndSetting forces Vertical in Invoice
    /// mode, so the PrintMode setter uses this value to put the orientation back.
    /// </summary>
    private XPrintPaperOrientation _oldPrintPaperOrientation = XPrintPaperOrientation.Vertical;
    private XPrintMode _printMode = XPrintMode.Invoice;

    public XPrintMode PrintMode
    {
        get
        {
            return _printMode;
        }
        // The orientation is saved only when the old mode is Invoice. ShowOnePageMultipleLine then
        // resets the layout, and during Invoice that reset forces Vertical, so the saved
        // orientation is restored afterwards when the new mode is Invoice again.
        set
        {
            if (_printMode == XPrintMode.Invoice)
            {
                _oldPrintPaperOrientation = PrintPaperOrientation;
            }
            _printMode = value;
            OnPropertyChanged("PrintMode");
            ShowOnePageMultipleLine = value == XPrintMode.Multipage;
            SetPrintSettings(_currentPrintItem?.Document);
            UpdateUIPageNoInfo(_currentPrintItem?.Document);
            if (_printMode == XPrintMode.Invoice)
            {
                PrintPaperOrientation = _oldPrintPaperOrientation;
            }
        }
    }

    private ImageSource? _pageImage = null;

    /// <summary>
    /// Main preview image. It is written only by TryRenderPageImage and by Close.
    /// </summary>
    public ImageSource? PageImage
    {
        get
        {
            return _pageImage;
        }
        set
        {
            _pageImage = value;
            OnPropertyChanged("PageImage");
        }
    }

    /// <summary>
    /// Shared debounce timer, created on first use. A DispatcherTimer raises Tick on the dispatcher
    /// thread, so rendering happens on the UI thread.
    /// </summary>
    private DispatcherTimer? _renderTimer;
    private readonly object _renderLock = new object();

    /// <summary>
    /// Settings are written at once, but the render waits for 100 ms without further calls. For
    /// example, three margin edits 30 ms apart produce one render, about 100 ms after the last
    /// edit.
    /// </summary>
    private void TryRenderPageImageAsyncAndSetting(XPrintDocument? document, bool updateSetting = true)
    {
        if (updateSetting)
        {
            SetPrintSettings(document);
        }
        if (_renderTimer == null)
        {
            lock (_renderLock)
            {
                if (_renderTimer == null)
                {
                    _renderTimer = new DispatcherTimer();
                    _renderTimer.Interval = TimeSpan.FromMilliseconds(100);
                    _renderTimer.Tick += _renderTimer_Tick;
                }
            }
        }
        // Disabling and re-enabling restarts the interval, which pushes the pending tick back with
        // each call.
        _renderTimer.IsEnabled = false;
        _renderTimer.IsEnabled = true;
    }

    /// <summary>
    /// The timer is stopped first, so each burst renders once. The document is read again from the
    /// current item at tick time instead of being passed along, so an item switched during the
    /// delay is the one rendered.
    /// </summary>
    private void _renderTimer_Tick(object? sender, EventArgs e)
    {
        _renderTimer.IsEnabled = false;
        TryRenderPageImage(_currentPrintItem?.Document);
    }

    /// <summary>
    /// Renders CurrentPageNo through the same PNG round trip as the enlarged preview. A render
    /// error clears PageImage instead of propagating.
    /// </summary>
    private void TryRenderPageImage(XPrintDocument? document)
    {
        if (document == null)
        {
            PageImage = null;
            return;
        }
        try
        {
            using MemoryStream ms = new MemoryStream();
            using Image image = document.RenderPreviewImage(CurrentPageNo);
            image.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            PageImage = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }
        catch
        {
            PageImage = null;
        }
    }

    /// <summary>
    /// Invoked by Close after the documents are disposed; it is expected to close the hosting
    /// window.
    /// </summary>
    public Action? CloseAction { get; set; }

    public RelayCommand CloseCommand => _closeCommand ??= new RelayCommand(Close);

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void Close()
    {
        // The timer is stopped and its handler removed first, so no pending tick renders a
        // document that is about to be disposed.
        if (_renderTimer != null)
        {
            _renderTimer.Stop();
            _renderTimer.Tick -= _renderTimer_Tick;
            _renderTimer = null;
        }
        PageImage = null;
        // Iterates over a snapshot, then clears the list. Clearing raises CollectionChanged, which
        // can reset PrintRange.
        foreach (var item in XBulkPrintList.ToArray())
        {
            item.Dispose();
        }
        XBulkPrintList.Clear();
        // Clearing the selection resets the page fields and preview state to their empty values.
        CurrentPrintItem = null;
        CloseAction?.Invoke();
        // Forces a full collection, waits for finalizers, and collects again so that objects
        // released by finalizers are also reclaimed.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
    }

    private RelayCommand _closeCommand;

    /// <summary>
    /// Prints only checked items, in list order. The current UI settings, including the range, are
    /// written into each document right before it prints.
    /// </summary>
    public void Print()
    {
        var deleteItems = XBulkPrintList.Where(p => p.IsChecked).ToList();
        if (deleteItems.Count() == 0)
        {
            return;
        }
        LimitToast.BelviLixAnalyTool.SendNewReportStepName(ConvertType.PDFEdit, "3");
        // Each checked item is repeated Copies times in a row. For example, items A and B with
        // Copies 3 print A, A, A, B, B, B, each as a separate job.
        var items = deleteItems.SelectMany(item => Enumerable.Repeat(item, Copies)).ToList();
        foreach (var item in items)
        {
            try
            {
                // The settings are written again for each copy, because the loop may return to a
                // document after others have printed.
                SetPrintSettings(item.Document);
                item.Document.Print();
            }
            catch (Exception)
            {
                // A failing document shows a message with its name, and the loop moves on to the
                // next copy or item.
                CommonMessageBox.Show(ResourceHelper.LoadString("Msg_PrintError", item.Document.DocumentName), CommonMessageBoxIcon.Prompt);
            }
        }
    }

    public RelayCommand PrintCommand => _printCommand ??= new RelayCommand(Print);

    /// <summary>
    /// The setter's clamp already keeps CurrentPageNo at 1 or more; this guard also avoids a
    /// needless render at page 1.
    /// </summary>
    public void PreviousPage()
    {
        if (CurrentPageNo > 1)
        {
            CurrentPageNo--;
        }
    }

    /// <summary>
    /// Disabled with no current document or on the first page. The CurrentPageNo setter and the
    /// CurrentPrintItem setter refresh it.
    /// </summary>
    public bool CanPreviousPage()
    {
        if (CurrentPrintItem?.Document == null)
        {
            return false;
        }
        if (CurrentPageNo <= 1)
        {
            return false;
        }
        return true;
    }

    public void NextPage()
    {
        if (CurrentPageNo < MaximumPage)
        {
            CurrentPageNo++;
        }
    }

    /// <summary>
    /// Compares against MaximumPage rather than the document, so it follows the last
    /// UpdateUIPageNoInfo.
    /// </summary>
    public bool CanNextPage()
    {
        if (CurrentPrintItem?.Document == null)
        {
            return false;
        }
        if (CurrentPageNo >= MaximumPage)
        {
            return false;
        }
        return true;
    }

    private RelayCommand? _printCommand = null;
    private RelayCommand? _previousPageCommand = null;
    private RelayCommand? _nextPageCommand = null;

    /// <summary>
    /// The can-execute checks are re-evaluated only when NotifyCanExecuteChanged is called, which
    /// happens when the page or the item changes.
    /// </summary>
    public RelayCommand PreviousPageCommand => _previousPageCommand ??=
            new RelayCommand(PreviousPage, CanPreviousPage);

    public RelayCommand NextPageCommand => _nextPageCommand ??=
        new RelayCommand(NextPage, CanNextPage);

    private bool _watermarkEnabled = false;

    /// <summary>
    /// SetPrintSettings maps it to WatermarkSettings.DrawWatermarkEnabled. The other watermark
    /// fields are written even while it is off.
    /// </summary>
    public bool WatermarkEnabled
    {
        get
        {
            return _watermarkEnabled;
        }
        set
        {
            _watermarkEnabled = value;
            OnPropertyChanged("WatermarkEnabled");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Default watermark text shown until the user types their own.
    /// </summary>
    private string _watermarkText = "水印内容";

    public string WatermarkText
    {
        get
        {
            return _watermarkText;
        }
        set
        {
            _watermarkText = value;
            OnPropertyChanged("WatermarkText");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private FontFamily[]? _fontFamilies = null;

    /// <summary>
    /// On the first read, the installed font families are cached, and a preferred family is chosen
    /// by its fixed name, falling back to the first installed family. Setting CurrentFontFamily
    /// here also schedules a render.
    /// </summary>
    public FontFamily[] FontFamilies
    {
        get
        {
            if (_fontFamilies == null)
            {
                using var fontCollection = new System.Drawing.Text.InstalledFontCollection();
                _fontFamilies = fontCollection.Families;
                CurrentFontFamily = _fontFamilies.FirstOrDefault(p => p.Name == "微软雅黑");
                if (CurrentFontFamily == null)
                {
                    CurrentFontFamily = _fontFamilies.FirstOrDefault();
                }
            }
            return _fontFamilies;
        }
    }

    private FontFamily? _currentFontFamily = null;

    public FontFamily? CurrentFontFamily
    {
        get
        {
            return _currentFontFamily;
        }
        set
        {
            _currentFontFamily = value;
            OnPropertyChanged("CurrentFontFamily");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private int _fontSize = 32;

    public int FontSize
    {
        get
        {
            return _fontSize;
        }
        set
        {
            // Clamped to the range 1..72. For example, 0 is stored as 1 and 100 as 72.
            if (value < 1)
            {
                _fontSize = 1;
            }
            else if (value > 72)
            {
                _fontSize = 72;
            }
            else
            {
                _fontSize = value;
            }
            OnPropertyChanged("FontSize");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Falls back to creating a font by the preferred family name when no family is selected, for
    /// example before FontFamilies has been read.
    /// </summary>
    public Font? CurrentFont =>
        CurrentFontFamily == null ? new Font("微软雅黑", FontSize) : new Font(CurrentFontFamily, FontSize);

    private int _watermarkAngle = 45;

    public int WatermarkAngle
    {
        get
        {
            return _watermarkAngle;
        }
        set
        {
            // Clamped to the range 0..360 degrees; 400 is stored as 360.
            if (value < 0)
            {
                _watermarkAngle = 0;
            }
            else if (value > 360)
            {
                _watermarkAngle = 360;
            }
            else
            {
                _watermarkAngle = value;
            }
            OnPropertyChanged("WatermarkAngle");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private int _vGap = 40;

    public int VGap
    {
        get
        {
            return _vGap;
        }
        set
        {
            // Negative gaps are stored as 0. There is no upper limit.
            if (value < 0)
            {
                _vGap = 0;
            }
            else
            {
                _vGap = value;
            }
            OnPropertyChanged("VGap");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private int _hGap = 40;

    public int HGap
    {
        get
        {
            return _hGap;
        }
        set
        {
            if (value < 0)
            {
                _hGap = 0;
            }
            else
            {
                _hGap = value;
            }
            OnPropertyChanged("HGap");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private System.Windows.Media.SolidColorBrush? _fontColor = null;

    public System.Windows.Media.SolidColorBrush FontColor
    {
        // While no color has been set, each read returns a new red brush.
        get => _fontColor ?? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
        set
        {
            _fontColor = value;
            OnPropertyChanged("FontColor");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    private int _transparency = 50;

    public int Transparency
    {
        get
        {
            return _transparency;
        }
        set
        {
            if (value < 0)
            {
                _transparency = 0;
            }
            else if (value > 100)
            {
                _transparency = 100;
            }
            else
            {
                _transparency = value;
            }
            OnPropertyChanged("Transparency");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }

    /// <summary>
    /// Converts transparency in percent to an alpha byte, as 255 × (1 − Transparency / 100)
    /// truncated. For example, 50 gives 127, 0 gives 255 (opaque) and 100 gives 0. The color
    /// channels come from FontColor.
    /// </summary>
    public System.Drawing.SolidBrush FontBrush => new System.Drawing.SolidBrush(
        System.Drawing.Color.FromArgb(
            (int)(255 * (1 - (Transparency / 100.0))),
            FontColor.Color.R,
            FontColor.Color.G,
            FontColor.Color.B));

    private XWatermarkDock _watermarkDock = XWatermarkDock.LeftTop;

    /// <summary>
    /// Where the watermark is anchored; SetPrintSettings writes it into WatermarkSettings.Dock.
    /// </summary>
    public XWatermarkDock WatermarkDock
    {
        get
        {
            return _watermarkDock;
        }
        set
        {
            _watermarkDock = value;
            OnPropertyChanged("WatermarkDock");
            TryRenderPageImageAsyncAndSetting(CurrentPrintItem?.Document);
        }
    }


    private bool _showColorPicker;

    /// <summary>
    /// Opened by ShowColorPickerCommand and closed by SetFontColor.
    /// </summary>
    public bool ShowColorPicker
    {
        get => _showColorPicker;
        set
        {
            _showColorPicker = value;
            OnPropertyChanged("ShowColorPicker");
        }
    }

    /// <summary>
    /// Closes the picker in every case. A null color closes it and keeps the current color.
    /// </summary>
    public void SetFontColor(System.Windows.Media.SolidColorBrush? color)
    {
        ShowColorPicker = false;
        if (color == null)
        {
            return;
        }
        FontColor = color;
    }

    private ICommand? _setFontColorCommand;
    /// <summary>
    /// The null-forgiving operator only satisfies the delegate's type. SetFontColor itself handles
    /// a null brush.
    /// </summary>
    public ICommand SetFontColorCommand => _setFontColorCommand ??=
        new RelayCommand<System.Windows.Media.SolidColorBrush>(SetFontColor!);

    private ICommand? _showColorPickerCommand;

    /// <summary>
    /// Only opens the picker; the chosen color comes back through SetFontColorCommand.
    /// </summary>
    public ICommand ShowColorPickerCommand => _showColorPickerCommand ??=
        new RelayCommand(() => { ShowColorPicker = true; });
}
