/*
 * Binding models for the other-conversion pages. A base class keeps an observable list of file
 * rows and the output-path choice, and derives select-all state and counts from those rows; each
 * concrete subclass fixes its conversion type and preview image. The base class hooks every row
 * added to Files and raises IsAllSelected, SelectedFileCount and SelectedCount whenever a row's
 * Selected changes, so views bound to these derived values refresh without the rows knowing about
 * the list. OtherConversionFileModel carries one row's file facts and execution state, and its
 * setters coerce nulls and clamp progress so bindings never see null text or out-of-range values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using PDFConverter.Helper;
using CommunityToolkit.Mvvm.ComponentModel;
using OtherConversionExecutionState = PDFConverter.Models.OtherView.Execution.OtherConversionExecutionState;

namespace PDFConverter.Models.OtherView
{
    public sealed class OfdToImageBindingModel : OtherConversionBindingModelBase
    {
        /// <summary>
        /// Passes false, so a new page starts with the original output location chosen; the other
        /// concrete pages below do the same.
        /// </summary>
        public OfdToImageBindingModel(string previewImageSource)
            : base(OtherConversionType.OfdToImage, previewImageSource, false)
        {
        }
    }

    public abstract class OtherConversionBindingModelBase : ObservableObject
    {
        /// <summary>
        /// Resolved once per process from the user's Personal folder and used as the starting
        /// OutputPath of every page.
        /// </summary>
        private static readonly string DefaultOutputPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        private bool _useCustomOutputPath;

        private string _outputPath = DefaultOutputPath;

        /// <summary>
        /// True only while the IsAllSelected setter is changing rows, so per-row change events are
        /// ignored and the derived properties are raised once at the end.
        /// </summary>
        private bool _isUpdatingSelection;

        protected OtherConversionBindingModelBase(
            OtherConversionType type,
            string previewImageSource,
            bool useCustomOutputPath)
        {
            Type = type;
            PreviewImageSource = previewImageSource;
            _useCustomOutputPath = useCustomOutputPath;

            // Files is assigned by its initializer before this body runs, so the handler is
            // attached before any row can be added; without it rows would never be wired to
            // OnFilePropertyChanged.
            Files.CollectionChanged += OnFilesCollectionChanged;
        }

        public OtherConversionType Type { get; }

        public string PreviewImageSource { get; }

        public ObservableCollection<OtherConversionFileModel> Files { get; } =
            new ObservableCollection<OtherConversionFileModel>();

        public bool HasFiles => Files.Count > 0;

        public bool IsFileListEmpty => !HasFiles;

        public bool IsAllSelected
        {
            // An empty list reports false rather than the vacuous true of All, so select-all reads
            // unchecked when there are no files.
            get => Files.Count > 0 && Files.All(file => file.Selected);
            set
            {
                // Skips empty lists and no-op assignments; for example, with 3 rows already all
                // selected, setting true does nothing and raises no events.
                if (Files.Count == 0 || value == IsAllSelected)
                {
                    return;
                }

                // With 5 rows, setting false changes each row and each fires PropertyChanged, but
                // this flag makes OnFilePropertyChanged return early, so the three derived
                // notifications go out once instead of five times.
                _isUpdatingSelection = true;
                foreach (var file in Files)
                {
                    file.Selected = value;
                }

                _isUpdatingSelection = false;
                NotifySelectionChanged();
            }
        }

        /// <summary>
        /// Recounted by scanning all rows on each read.
        /// </summary>
        public int SelectedFileCount => Files.Count(file => file.Selected);

        public string SelectedCount
        {
            get
            {
                // The resource format receives the selected count and then the total count as
                // current-culture strings, e.g. "2" and "5" when two of five rows are checked.
                return ResourceHelper.LoadString(
                    "SelectedFileCountFormat",
                    SelectedFileCount.ToString(CultureInfo.CurrentCulture),
                    Files.Count.ToString(CultureInfo.CurrentCulture));
            }
        }

        public string OutputPath
        {
            get => _outputPath;
            set => SetProperty(ref _outputPath, value);
        }

        public bool UseCustomOutputPath
        {
            get => _useCustomOutputPath;
            set
            {
                // SetProperty returns true only when the value changed, so the mirrored
                // UseOriginalOutputPath is raised exactly when it flips as well.
                if (SetProperty(ref _useCustomOutputPath, value))
                {
                    OnPropertyChanged(nameof(UseOriginalOutputPath));
                }
            }
        }

        public bool UseOriginalOutputPath
        {
            // Always the inverse of UseCustomOutputPath; it has no field of its own.
            get => !UseCustomOutputPath;
            set
            {
                // Only assigning true acts, switching custom output off; assigning false is
                // ignored, so custom output is turned on only through UseCustomOutputPath.
                if (value)
                {
                    UseCustomOutputPath = false;
                }
            }
        }

        private void OnFilesCollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
        {
            // Removed rows are unhooked so they stop driving selection updates here; OldItems and
            // NewItems are null for actions that carry no items of that kind.
            if (eventArgs.OldItems != null)
            {
                foreach (OtherConversionFileModel file in eventArgs.OldItems)
                {
                    file.PropertyChanged -= OnFilePropertyChanged;
                }
            }

            if (eventArgs.NewItems != null)
            {
                foreach (OtherConversionFileModel file in eventArgs.NewItems)
                {
                    file.PropertyChanged += OnFilePropertyChanged;
                }
            }

            // Adding or removing rows changes emptiness and the counts, so every derived property
            // is raised.
            OnPropertyChanged(nameof(HasFiles));
            OnPropertyChanged(nameof(IsFileListEmpty));
            NotifySelectionChanged();
        }

        private void OnFilePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (_isUpdatingSelection)
            {
                return;
            }

            // Only Selected matters here; progress, status and other row updates leave the
            // selection state unchanged.
            if (eventArgs.PropertyName != nameof(OtherConversionFileModel.Selected))
            {
                return;
            }

            NotifySelectionChanged();
        }

        private void NotifySelectionChanged()
        {
            OnPropertyChanged(nameof(IsAllSelected));
            OnPropertyChanged(nameof(SelectedFileCount));
            OnPropertyChanged(nameof(SelectedCount));
        }
    }

    public sealed class OtherConversionFileModel : ObservableObject
    {
        /// <summary>
        /// Shown as the page count for every row; this model computes no page count.
        /// </summary>
        private const string UnknownPageCountText = "--";

        private const long UnavailableFileSize = 0L;

        private const int MinimumProgress = 0;

        private const int MaximumProgress = 100;

        private OtherConversionExecutionState _executionState;

        private int _progress;

        /// <summary>
        /// New rows start selected, so adding files also raises the selected count.
        /// </summary>
        private bool _selected = true;

        private string _statusMessage = string.Empty;

        private string _outputPath = string.Empty;

        /// <summary>
        /// Starts as an empty array rather than null, matching the setter's null coercion.
        /// </summary>
        private IReadOnlyList<string> _outputPaths = System.Array.Empty<string>();

        private string _errorMessage = string.Empty;

        public OtherConversionFileModel(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            // Drops the leading dot and upper-cases the rest, e.g. "report.ofd" gives "OFD"; a
            // path with no extension gives an empty string.
            FileExtension = Path.GetExtension(filePath).TrimStart('.').ToUpperInvariant();
            // Read once at construction, so the size does not follow later changes to the file.
            FileSize = GetFileSize(filePath);
        }

        public string FileName { get; }

        public string FilePath { get; }

        public string FileExtension { get; }

        public long FileSize { get; }

        /// <summary>
        /// 总页数显示值。
        /// </summary>
        public string TotalPageText => UnknownPageCountText;

        /// <summary>
        /// 文件状态显示值，由执行状态返回给现有 DataGrid 状态列。
        /// </summary>
        public DisplayStatus DisplayStatus => CreateDisplayStatus();

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public OtherConversionExecutionState ExecutionState
        {
            get => _executionState;
            set
            {
                // DisplayStatus is computed from ExecutionState and has no change event of its
                // own, so it is raised here whenever the state actually changes.
                if (SetProperty(ref _executionState, value))
                {
                    OnPropertyChanged(nameof(DisplayStatus));
                }
            }
        }

        public int Progress
        {
            get => _progress;
            // Clamped into 0 to 100 before storing, e.g. 150 stores 100 and -5 stores 0.
            set => SetProperty(
                ref _progress,
                System.Math.Max(MinimumProgress, System.Math.Min(MaximumProgress, value)));
        }

        public string StatusMessage
        {
            get => _statusMessage;
            // Null becomes an empty string here and in the other text setters, so bound text is
            // never null.
            set => SetProperty(ref _statusMessage, value ?? string.Empty);
        }

        public string OutputPath
        {
            get => _outputPath;
            set => SetProperty(ref _outputPath, value ?? string.Empty);
        }

        public IReadOnlyList<string> OutputPaths
        {
            get => _outputPaths;
            set => SetProperty(ref _outputPaths, value ?? System.Array.Empty<string>());
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value ?? string.Empty);
        }

        /// <summary>
        /// 将独立执行状态转换为主项目 DataGrid 现有控件可直接使用的状态对象。
        /// </summary>
        private DisplayStatus CreateDisplayStatus()
        {
            // LoadState is Loaded in every case; Ready, Canceled and any unlisted state all map to
            // Prepared, so a canceled row looks the same as one not yet run. A new DisplayStatus
            // is built on each read.
            switch (ExecutionState)
            {
                case OtherConversionExecutionState.Converting:
                    return new DisplayStatus(LoadState.Loaded, ExecuteState.Executing);
                case OtherConversionExecutionState.Succeeded:
                    return new DisplayStatus(LoadState.Loaded, ExecuteState.Succeed);
                case OtherConversionExecutionState.Failed:
                    return new DisplayStatus(LoadState.Loaded, ExecuteState.Failed);
                case OtherConversionExecutionState.Ready:
                case OtherConversionExecutionState.Canceled:
                default:
                    return new DisplayStatus(LoadState.Loaded, ExecuteState.Prepared);
            }
        }

        private static long GetFileSize(string filePath)
        {
            try
            {
                // A missing file raises FileNotFoundException, which is an IOException, so it also
                // yields 0; exceptions of other types, such as an argument error from an invalid
                // path, are not caught here.
                return new FileInfo(filePath).Length;
            }
            catch (IOException)
            {
                return UnavailableFileSize;
            }
            catch (System.UnauthorizedAccessException)
            {
                return UnavailableFileSize;
            }
        }
    }

    public sealed class OtherConversionItemModel : ObservableObject
    {
        private string _title = string.Empty;

        public OtherConversionType Type { get; set; }

        /// <summary>
        /// 转换类型显示名称。
        /// </summary>
        public string Title
        {
            get => _title;
            // Only Title raises change notifications; the other members of this class are plain
            // auto-properties, so changing them after binding does not refresh a view.
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// 转换类型显示名称资源键。
        /// </summary>
        public string TitleResourceKey { get; set; } = string.Empty;

        /// <summary>
        /// 转换类型操作页图标资源路径。
        /// </summary>
        public string NavigationIconSource { get; set; } = string.Empty;

        /// <summary>
        /// 转换类型选中态图标资源路径。
        /// </summary>
        public string SelectedNavigationIconSource { get; set; } = string.Empty;
    }

    public sealed class PdfToImagePdfBindingModel : OtherConversionBindingModelBase
    {
        /// <summary>
        /// The output quality is held as text and starts at "100".
        /// </summary>
        private const string DefaultOutputQuality = "100";

        private string _selectedOutputQuality = DefaultOutputQuality;

        /// <summary>
        /// Black-and-white output is on by default.
        /// </summary>
        private bool _convertToBlackWhite = true;

        public PdfToImagePdfBindingModel(string previewImageSource)
            : base(OtherConversionType.PdfToImagePdf, previewImageSource, false)
        {
        }

        public string SelectedOutputQuality
        {
            get => _selectedOutputQuality;
            set => SetProperty(ref _selectedOutputQuality, value);
        }

        public bool ConvertToBlackWhite
        {
            get => _convertToBlackWhite;
            set => SetProperty(ref _convertToBlackWhite, value);
        }
    }

    public sealed class PdfToVectorPdfBindingModel : OtherConversionBindingModelBase
    {
        public PdfToVectorPdfBindingModel(string previewImageSource)
            : base(OtherConversionType.PdfToVectorPdf, previewImageSource, false)
        {
        }
    }

    public sealed class TxtToPdfBindingModel : OtherConversionBindingModelBase
    {
        public TxtToPdfBindingModel(string previewImageSource)
            : base(OtherConversionType.TxtToPdf, previewImageSource, false)
        {
        }
    }
}
