/*
 * Supplies the full behaviour of one conversion workspace. It exposes commands to add, drop,
 * delete, select and clear files, pick an output folder, and start or cancel conversion. File-list
 * work goes to the file service and conversion goes to the executor. Batch and per-file conversion
 * share one path, ExecuteConversionAsync: it reports the click, checks VIP status, resets file
 * state, creates a cancellation source, runs the executor with progress, and writes results back
 * onto file models matched by path. IsConverting acts as the workspace lock: every enablement
 * check except cancel requires it to be false, and each change to it re-evaluates all commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.LimitToast;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;
using PDFConverter.Services.OtherView.Conversion;
using PDFConverter.Services.OtherView.FileManagement;
using PDFConverter.Utils;

namespace PDFConverter.ViewModels.OtherView
{
    public abstract class OtherConversionWorkspaceViewModelBase<TBindingModel> : ObservableObject, IOtherConversionWorkspaceViewModel
        where TBindingModel : OtherConversionBindingModelBase
    {
        /// <summary>
        /// Percent range for a file's progress: reset to 0 before a run and set to 100 when a
        /// result arrives, except for canceled files.
        /// </summary>
        private const int InitialProgress = 0;
        private const int CompletedProgress = 100;

        private readonly IOtherConversionFileService<TBindingModel> _fileService;
        private readonly IOtherConversionExecutor<TBindingModel> _conversionExecutor;
        private readonly RelayCommand _addFilesCommand;
        private readonly RelayCommand _clearFilesCommand;
        private readonly RelayCommand _selectOutputPathCommand;
        private readonly AsyncRelayCommand _generateCommand;
        private readonly RelayCommand<DragEventArgs> _fileDropCommand;
        private readonly RelayCommand _selectAllCommand;
        private readonly RelayCommand<OtherConversionFileModel> _deleteFileCommand;
        private readonly AsyncRelayCommand<OtherConversionFileModel> _startFileConversionCommand;
        private readonly RelayCommand _cancelCommand;
        /// <summary>
        /// Exists only while a run is in progress and is null otherwise; CanCancelConversion relies
        /// on that.
        /// </summary>
        private CancellationTokenSource _conversionCancellationTokenSource;
        private bool _isConverting;

        protected OtherConversionWorkspaceViewModelBase(
            TBindingModel bindingModel,
            IOtherConversionFileService<TBindingModel> fileService,
            IOtherConversionExecutor<TBindingModel> conversionExecutor)
        {
            BindingModel = bindingModel ?? throw new ArgumentNullException(nameof(bindingModel));
            _fileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
            _conversionExecutor = conversionExecutor ?? throw new ArgumentNullException(nameof(conversionExecutor));

            _addFilesCommand = new RelayCommand(AddFiles, CanAddFiles);
            _clearFilesCommand = new RelayCommand(ClearFiles, CanClearFiles);
            _selectOutputPathCommand = new RelayCommand(SelectOutputPath, CanSelectOutputPath);
            _generateCommand = new AsyncRelayCommand(GenerateAsync, CanGenerate);
            _fileDropCommand = new RelayCommand<DragEventArgs>(FileDrop);
            _selectAllCommand = new RelayCommand(SelectAll, CanSelectAll);
            _deleteFileCommand = new RelayCommand<OtherConversionFileModel>(DeleteFile, CanDeleteFile);
            _startFileConversionCommand = new AsyncRelayCommand<OtherConversionFileModel>(StartFileConversionAsync, CanStartFileConversion);
            _cancelCommand = new RelayCommand(CancelConversion, CanCancelConversion);

            BindingModel.PropertyChanged += OnBindingModelPropertyChanged;
        }

        public OtherConversionType Type => BindingModel.Type;

        public bool IsConverting
        {
            get => _isConverting;
            private set
            {
                // SetProperty returns true only on an actual change, so commands are re-evaluated
                // only when conversion starts or stops.
                if (SetProperty(ref _isConverting, value))
                {
                    NotifyOperationAvailabilityChanged();
                }
            }
        }

        public TBindingModel BindingModel { get; }

        /// <summary>
        /// Returns the same instance typed as the base binding model, so the root view model can
        /// hold workspaces with different binding types in one collection.
        /// </summary>
        OtherConversionBindingModelBase IOtherConversionWorkspaceViewModel.BindingModel => BindingModel;

        public System.Windows.Input.ICommand AddFilesCommand => _addFilesCommand;

        public System.Windows.Input.ICommand ClearFilesCommand => _clearFilesCommand;

        public System.Windows.Input.ICommand SelectOutputPathCommand => _selectOutputPathCommand;

        public System.Windows.Input.ICommand GenerateCommand => _generateCommand;

        public System.Windows.Input.ICommand CancelCommand => _cancelCommand;

        public System.Windows.Input.ICommand FileDropCommand => _fileDropCommand;

        /// <summary>
        /// Constant, whatever this workspace's Type is.
        /// </summary>
        public ConvertType ShowConvertType => ConvertType.PDF2Word;

        /// <summary>
        /// Forwarded from the binding model; change notifications for it and SelectedCount are
        /// raised by OnBindingModelPropertyChanged.
        /// </summary>
        public bool IsAllSelected => BindingModel.IsAllSelected;

        public string SelectedCount => BindingModel.SelectedCount;

        public System.Windows.Input.ICommand SelectAllCmd => _selectAllCommand;

        public System.Windows.Input.ICommand DeleteCmd => _deleteFileCommand;

        public System.Windows.Input.ICommand StartConvertCmd => _startFileConversionCommand;

        /// <summary>
        /// Entry point for both the drop command and the root view model. The IsConverting check is
        /// needed here because direct calls bypass any command enablement.
        /// </summary>
        public void AddDroppedFiles(IEnumerable<string> paths)
        {
            if (IsConverting)
            {
                return;
            }

            _fileService.AddDroppedFiles(BindingModel, paths);
            NotifyOperationAvailabilityChanged();
        }

        /// <summary>
        /// RelayCommand does not requery on its own, so this must run after anything that can
        /// change a Can* result; otherwise buttons stay stuck in their old enabled state.
        /// </summary>
        protected void NotifyOperationAvailabilityChanged()
        {
            _addFilesCommand.NotifyCanExecuteChanged();
            _clearFilesCommand.NotifyCanExecuteChanged();
            _selectOutputPathCommand.NotifyCanExecuteChanged();
            _generateCommand.NotifyCanExecuteChanged();
            _selectAllCommand.NotifyCanExecuteChanged();
            _deleteFileCommand.NotifyCanExecuteChanged();
            _startFileConversionCommand.NotifyCanExecuteChanged();
            _cancelCommand.NotifyCanExecuteChanged();
        }

        private bool CanAddFiles()
        {
            return !IsConverting && _fileService.CanAddFiles(BindingModel);
        }

        /// <summary>
        /// The file service may change the file list, which affects clear, select-all and generate,
        /// hence the refresh.
        /// </summary>
        private void AddFiles()
        {
            _fileService.AddFiles(BindingModel);
            NotifyOperationAvailabilityChanged();
        }

        private bool CanClearFiles()
        {
            return !IsConverting && _fileService.CanClearFiles(BindingModel);
        }

        private void ClearFiles()
        {
            _fileService.ClearFiles(BindingModel);
            NotifyOperationAvailabilityChanged();
        }

        private bool CanSelectOutputPath()
        {
            return !IsConverting && _fileService.CanSelectOutputPath(BindingModel);
        }

        private void SelectOutputPath()
        {
            _fileService.SelectOutputPath(BindingModel);
            NotifyOperationAvailabilityChanged();
        }

        private bool CanGenerate()
        {
            return !IsConverting && _conversionExecutor.CanExecute(BindingModel);
        }

        private Task GenerateAsync()
        {
            // Only selected files are converted. If none are selected, ExecuteConversionAsync
            // returns at once without reporting or checking VIP.
            var files = BindingModel.Files.Where(file => file.Selected).ToArray();
            return ExecuteConversionAsync(files);
        }

        private bool CanSelectAll()
        {
            return !IsConverting && BindingModel.HasFiles;
        }

        private void SelectAll()
        {
            // Flips the flag; how that reaches each file's Selected value is up to the binding
            // model.
            BindingModel.IsAllSelected = !BindingModel.IsAllSelected;
            NotifyOperationAvailabilityChanged();
        }

        private bool CanDeleteFile(OtherConversionFileModel file)
        {
            // The Contains check keeps the command disabled for a file that is not in this
            // workspace's list.
            return !IsConverting && file != null && BindingModel.Files.Contains(file);
        }

        private void DeleteFile(OtherConversionFileModel file)
        {
            // Guards against null when the command is executed without first consulting
            // CanExecute.
            if (file == null)
            {
                return;
            }

            BindingModel.Files.Remove(file);
            NotifyOperationAvailabilityChanged();
        }

        private bool CanStartFileConversion(OtherConversionFileModel file)
        {
            return !IsConverting && file != null && BindingModel.Files.Contains(file);
        }

        private Task StartFileConversionAsync(OtherConversionFileModel file)
        {
            if (file == null)
            {
                return Task.CompletedTask;
            }

            return ExecuteConversionAsync(new[] { file });
        }

        private async Task ExecuteConversionAsync(IReadOnlyList<OtherConversionFileModel> files)
        {
            // An empty list or an overlapping run returns silently. The IsConverting check also
            // covers callers that skip CanExecute.
            if (files.Count == 0 || IsConverting)
            {
                return;
            }

            // The click is reported before the VIP gate, so attempts blocked for non-VIP users are
            // counted too.
            ReportConvertClick();
            if (!await CheckVipAsync())
            {
                return;
            }

            // The order matters. Files are reset first, then the token source is created, then
            // IsConverting is set. The notification raised by IsConverting re-evaluates the cancel
            // command, which needs the source to exist already.
            ResetExecutionState(files);
            // Normally null because the finally block clears it; disposing covers any leftover
            // source before it is replaced.
            _conversionCancellationTokenSource?.Dispose();
            _conversionCancellationTokenSource = new CancellationTokenSource();
            IsConverting = true;

            // Progress<T> captures the synchronization context of the constructing thread, so
            // ApplyProgress runs on the UI thread when the run starts from a command.
            var progress = new Progress<OtherConversionProgress>(ApplyProgress);

            try
            {
                var batchResult = await _conversionExecutor.ExecuteAsync(
                    BindingModel,
                    files,
                    progress,
                    _conversionCancellationTokenSource.Token);
                // Final per-file results are applied only when the executor completes normally.
                ApplyBatchResult(batchResult);
            }
            catch (OperationCanceledException)
            {
                // Only files still marked Converting become Canceled. Files never started stay
                // Ready, and finished ones keep the state their progress set.
                MarkConvertingFilesCanceled(files);
            }
            catch (Exception exception)
            {
                // Any other exception marks every file still Converting or Ready as Failed with
                // the exception message; files already finished keep their state.
                MarkConvertingFilesFailed(files, exception.Message);
            }
            finally
            {
                // The source is disposed and cleared before IsConverting goes false, so the
                // resulting command refresh finds cancel disabled.
                _conversionCancellationTokenSource.Dispose();
                _conversionCancellationTokenSource = null;
                IsConverting = false;
            }
        }

        private void ReportConvertClick()
        {
            BelviLixAnalysisManager.TrackCustomEventReport(
                "Other_Conversion_Click",
                Type.ToString(),
                "Convert",
                "Begin",
                string.Empty);
        }

        /// <summary>
        /// Non-VIP users see the limit toast, and the method then returns false regardless of how
        /// the toast is dismissed, so the conversion never runs for them.
        /// </summary>
        private async Task<bool> CheckVipAsync()
        {
            if (SettingService.Instance.IsVip)
            {
                return true;
            }

            await LimitToastHelp.ShowLimitToastAsync(
                Type.ToString(),
                ConvertType.OtherConversion,
                false,
                true,
                false,
                FunctEventType.Function_Default,
                "MainWindow");
            return false;
        }

        /// <summary>
        /// Clears state left by any previous run so that stale outputs, errors and progress do not
        /// show while the new run starts.
        /// </summary>
        private static void ResetExecutionState(IEnumerable<OtherConversionFileModel> files)
        {
            foreach (var file in files)
            {
                file.ExecutionState = OtherConversionExecutionState.Ready;
                file.Progress = InitialProgress;
                file.StatusMessage = string.Empty;
                file.OutputPath = string.Empty;
                file.OutputPaths = Array.Empty<string>();
                file.ErrorMessage = string.Empty;
            }
        }

        /// <summary>
        /// Reports for a path not in the list are dropped. Matching is by FindFile, so it ignores
        /// case.
        /// </summary>
        private void ApplyProgress(OtherConversionProgress progress)
        {
            var file = FindFile(progress.SourcePath);
            if (file == null)
            {
                return;
            }

            file.ExecutionState = progress.State;
            file.Progress = progress.Percentage;
            file.StatusMessage = progress.Message;
        }

        private void ApplyBatchResult(OtherConversionBatchResult batchResult)
        {
            foreach (var fileResult in batchResult.FileResults)
            {
                var file = FindFile(fileResult.SourcePath);
                if (file == null)
                {
                    continue;
                }

                file.ExecutionState = fileResult.State;
                // A canceled file keeps its last reported percentage; every other state, including
                // Failed, is shown as 100. For example, a file that failed at 40 displays 100.
                file.Progress = fileResult.State == OtherConversionExecutionState.Canceled
                    ? file.Progress
                    : CompletedProgress;
                file.OutputPath = fileResult.OutputPath;
                file.OutputPaths = fileResult.OutputPaths;
                file.ErrorMessage = fileResult.ErrorMessage;
                // The status text mirrors the error message, whatever it is for that result.
                file.StatusMessage = fileResult.ErrorMessage;
            }
        }

        private static void MarkConvertingFilesCanceled(IEnumerable<OtherConversionFileModel> files)
        {
            foreach (var file in files.Where(item => item.ExecutionState == OtherConversionExecutionState.Converting))
            {
                file.ExecutionState = OtherConversionExecutionState.Canceled;
            }
        }

        private static void MarkConvertingFilesFailed(IEnumerable<OtherConversionFileModel> files, string errorMessage)
        {
            foreach (var file in files)
            {
                if (file.ExecutionState == OtherConversionExecutionState.Converting
                    || file.ExecutionState == OtherConversionExecutionState.Ready)
                {
                    file.ExecutionState = OtherConversionExecutionState.Failed;
                    file.ErrorMessage = errorMessage;
                    file.StatusMessage = errorMessage;
                }
            }
        }

        /// <summary>
        /// Ordinal case-insensitive match, so "C:\A.pdf" matches "c:\a.PDF". If two entries share a
        /// path, only the first is updated.
        /// </summary>
        private OtherConversionFileModel FindFile(string sourcePath)
        {
            return BindingModel.Files.FirstOrDefault(file =>
                file.FilePath.Equals(sourcePath, StringComparison.OrdinalIgnoreCase));
        }

        private bool CanCancelConversion()
        {
            return IsConverting && _conversionCancellationTokenSource != null;
        }

        /// <summary>
        /// Only signals the token. The run ends when the executor observes it, and state cleanup
        /// happens in ExecuteConversionAsync.
        /// </summary>
        private void CancelConversion()
        {
            _conversionCancellationTokenSource?.Cancel();
        }

        private void FileDrop(DragEventArgs eventArgs)
        {
            // Drops are ignored while converting, when there are no event args, or when the data
            // carries no file list.
            if (IsConverting || eventArgs == null || !eventArgs.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            // A payload that is not a string array yields null and adds nothing. Handled is set
            // only when paths were passed on.
            var paths = eventArgs.Data.GetData(DataFormats.FileDrop) as string[];
            if (paths != null)
            {
                AddDroppedFiles(paths);
                eventArgs.Handled = true;
            }
        }


        private void OnBindingModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // A null or empty property name means all properties changed, so both selection
            // properties are re-raised in that case too.
            if (string.IsNullOrEmpty(eventArgs.PropertyName)
                || eventArgs.PropertyName == nameof(OtherConversionBindingModelBase.IsAllSelected)
                || eventArgs.PropertyName == nameof(OtherConversionBindingModelBase.SelectedCount))
            {
                // The base-class property names match this view model's own IsAllSelected and
                // SelectedCount, so bindings on the view model refresh.
                OnPropertyChanged(nameof(OtherConversionBindingModelBase.IsAllSelected));
                OnPropertyChanged(nameof(OtherConversionBindingModelBase.SelectedCount));
            }

            // Any binding-model change can alter command availability, for example a new output
            // path or file list affecting CanGenerate.
            NotifyOperationAvailabilityChanged();
        }
    }
}
