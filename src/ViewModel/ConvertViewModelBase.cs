/*
 * Runs the shared work of the conversion pages. Subclasses supply the shown list (CurrentList),
 * turn files into tasks, and react to success, failure and the end of a batch. Starting a task,
 * whether one task, all selected tasks or a retry, puts the task in its waiting state and enqueues
 * it under LockObj, then signals WaitHandle. A background thread started by the constructor
 * dequeues tasks and calls Execute on itself. Completion is seen through each task's
 * PropertyChanged: a task that reaches Succeed or Failed moves from ConvertingQueue to
 * CompletedTasks and wakes the worker. Once nothing is running or queued, the batch's success rate
 * goes to AllConvertTaskCompleted, and list and command state are refreshed on the UI thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PDFConverter.Enums;
using PDFConverter.MessengerArgs;
using PDFConverter.Models;
using PDFConverter.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Torlavex.AppBase;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// Base of the converter pages (to-PDF, PDF-to and the PDF actions): a list of tasks per page,
    /// add/drop/right-menu entry, output folder choice, and one background thread that runs the
    /// queued tasks one at a time, as PrintViewModelBase does for printing.
    /// </summary>
    public abstract class ConvertViewModelBase : ObservableObject
    {
        /// <summary>
        /// The number of tasks that may be in ConvertingQueue before the worker blocks on
        /// WaitHandle. The check runs at the top of every loop pass, so with 1 a new task is taken
        /// only after the previous one has left ConvertingQueue.
        /// </summary>
        protected int MaxConcurrentTaskCount = 1;
        /// <summary>
        /// Tasks waiting for the worker. Enqueue, Dequeue and the drain in ClearAllTask all take
        /// LockObj, so a count check and the dequeue that follows it cannot be split.
        /// </summary>
        protected LinkedQueue<ConvertTaskModel> TaskQueue = new LinkedQueue<ConvertTaskModel>();
        /// <summary>
        /// Tasks finished in the current batch, whether they succeeded or failed. The list feeds
        /// the success rate and is emptied when the batch ends or the list is cleared.
        /// </summary>
        protected List<ConvertTaskModel> CompletedTasks = new List<ConvertTaskModel>();
        /// <summary>
        /// Tasks the worker has taken and that have not yet reached Succeed or Failed. The worker
        /// thread adds to it, and ConvertTaskModel_PropertyChanged removes from it.
        /// </summary>
        protected List<ConvertTaskModel> ConvertingQueue = new List<ConvertTaskModel>();
        /// <summary>
        /// An AutoResetEvent: each Set releases a single WaitOne and then resets. A Set with no
        /// waiter stays signalled, so the next WaitOne returns at once, and an enqueue that happens
        /// before the worker waits is not lost.
        /// </summary>
        protected EventWaitHandle WaitHandle = new AutoResetEvent(false);
        protected object LockObj = new object();
        /// <summary>
        /// The worker thread, created once per view model by StartUpdateThread and never replaced.
        /// </summary>
        protected Thread UpdateThread;

        /// <summary>
        /// This is called from the base constructor through StartUpdateThread. An override
        /// therefore runs before the subclass constructor body, and it must not depend on anything
        /// that body sets.
        /// </summary>
        protected abstract string KeepAliveThreadName();
        /// <summary>
        /// This may be null. Every base member checks for null before using it.
        /// </summary>
        protected abstract ObservableCollection<ConvertTaskModel> CurrentList { get; }
        protected abstract void AddFileMethodAsync(AddFileBehaviorEnum AddFileBehavior);
        protected abstract bool CanAddFileMethod(AddFileBehaviorEnum AddFileBehavior);
        /// <summary>
        /// Puts the task into the subclass's own list. AddNewTask then subscribes to the task and
        /// refreshes the state.
        /// </summary>
        protected abstract void AddGeneratedTask(ConvertTaskModel taskModel);
        protected abstract void ConvertTaskSucceed(ConvertTaskModel convertTaskModel);
        protected abstract void ConvertTaskFailed(ConvertTaskModel convertTaskModel);
        /// <summary>
        /// successRate is the share of Succeed tasks among the batch's completed tasks, from 0 to
        /// 1.
        /// </summary>
        protected abstract void AllConvertTaskCompleted(float successRate);
        protected abstract string ConfirmEventLocation();
        protected abstract string ConfirmFunSwitchEventActionType();
        protected abstract void FileDropMethod(DragEventArgs e);
        protected abstract void RightKeyMethod(ConvertType p);

        /// <summary>
        /// A page that needs the decrypted copy of a file overrides the two-argument form; the
        /// one-argument form hands the file itself on as that copy.
        /// </summary>
        protected virtual ConvertTaskModel CreateTaskModel(FileInfo fileInfo)
        {
            // The file's own full path stands in as the decrypted path.
            return CreateTaskModel(fileInfo, fileInfo.FullName);
        }

        protected virtual ConvertTaskModel CreateTaskModel(FileInfo fileInfo, string decryptFilePath)
        {
            // Null means the page refuses the file. AddNewTask then returns null and adds nothing.
            return null;
        }

        private ConvertType showConvertType;
        public ConvertType ShowConvertType
        {
            get => showConvertType;
            set
            {
                // Only a real change refreshes. Switching the type switches CurrentList, so every
                // property derived from it and the three commands whose CanExecute reads it must
                // be re-queried.
                if (SetProperty(ref showConvertType, value))
                {
                    OnPropertyChanged(nameof(TaskList));
                    OnPropertyChanged(nameof(IsDisplayGuidance));
                    OnPropertyChanged(nameof(SelectedCount));
                    OnPropertyChanged(nameof(IsAllSelected));
                    AddFileCmd?.NotifyCanExecuteChanged();
                    StartAllConvertCmd?.NotifyCanExecuteChanged();
                    ClearAllTaskCmd?.NotifyCanExecuteChanged();
                }
            }
        }

        private bool isOutputOriginalPath = true;
        /// <summary>
        /// True writes each result beside its source; false writes into OutputCustomPath.
        /// </summary>
        public bool IsOutputOriginalPath
        {
            get => isOutputOriginalPath;
            set
            {
                if (SetProperty(ref isOutputOriginalPath, value))
                {
                    // Finished tasks go back to Prepared, so running them again writes to the new
                    // location.
                    ReprepareCompletedTask();
                }
            }
        }

        /// <summary>
        /// Starts as the current user's desktop folder.
        /// </summary>
        private string outputCustomPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        public string OutputCustomPath
        {
            get => outputCustomPath;
            set
            {
                if (SetProperty(ref outputCustomPath, value))
                {
                    ReprepareCompletedTask();
                }
            }
        }

        /// <summary>
        /// The shown list, for the page's ListBox.
        /// </summary>
        public ObservableCollection<ConvertTaskModel> TaskList => CurrentList;

        /// <summary>
        /// The guidance (drop area) shows while the shown list is empty.
        /// </summary>
        public bool IsDisplayGuidance => CurrentList == null || CurrentList.Count == 0;

        /// <summary>
        /// An empty list counts as all selected, because 0 selected equals a Count of 0.
        /// </summary>
        public bool IsAllSelected => CurrentList != null && CurrentList.Count(o => o.Selected) == CurrentList.Count;

        /// <summary>
        /// For example, 2 ticked out of 5 tasks gives "已选中(2/5)".
        /// </summary>
        public string SelectedCount => CurrentList == null ? "已选中(0/0)" : $"已选中({CurrentList.Count(o => o.Selected)}/{CurrentList.Count})";

        public RelayCommand<AddFileBehaviorEnum> AddFileCmd { get; set; }
        public RelayCommand StartAllConvertCmd { get; set; }
        public RelayCommand ClearAllTaskCmd { get; set; }
        public RelayCommand SelectAllCmd { get; set; }
        public RelayCommand SelectOutputPathCmd { get; set; }
        public RelayCommand<ConvertTaskModel> StartConvertCmd { get; set; }
        public RelayCommand<ConvertTaskModel> RetryConvertCmd { get; set; }
        public RelayCommand<ConvertTaskModel> OpenFileCmd { get; set; }
        public RelayCommand<ConvertTaskModel> OpenFileDirectoryCmd { get; set; }
        public RelayCommand<ConvertTaskModel> RateCmd { get; set; }
        public RelayCommand<ConvertTaskModel> DeleteTaskCmd { get; set; }
        public RelayCommand<DragEventArgs> FileDropCmd { get; set; }
        public RelayCommand<ConvertType> RightKeyCmd { get; set; }
        public RelayCommand<ConvertType> SwitchConvertTypeCmd { get; set; }
        public RelayCommand<string> CopyErrorCmd { get; set; }

        protected ConvertViewModelBase()
        {
            // CanExecute comes from the subclass. RefreshListState and ShowConvertType make the
            // command ask it again.
            AddFileCmd = new RelayCommand<AddFileBehaviorEnum>(AddFileMethodAsync, CanAddFileMethod);
            StartAllConvertCmd = new RelayCommand(StartAllConvert, CanStartAllConvert);
            ClearAllTaskCmd = new RelayCommand(ClearAllTask, CanClearAllTask);
            SelectAllCmd = new RelayCommand(SelectAll);
            SelectOutputPathCmd = new RelayCommand(SelectOutputPath);
            // The row commands get the task as their parameter, and their CanExecute asks that
            // task's state. A null parameter disables them.
            StartConvertCmd = new RelayCommand<ConvertTaskModel>(StartConvert, t => t != null && t.CanBeStarted());
            RetryConvertCmd = new RelayCommand<ConvertTaskModel>(Retry, t => t != null && t.CanBeRetried());
            OpenFileCmd = new RelayCommand<ConvertTaskModel>(t => t?.OpenFile());
            OpenFileDirectoryCmd = new RelayCommand<ConvertTaskModel>(t => t?.OpenFileDirectory());
            RateCmd = new RelayCommand<ConvertTaskModel>(Rate);
            DeleteTaskCmd = new RelayCommand<ConvertTaskModel>(t => ItemFileDeleteMethod(t), t => t != null && t.CanBeDeleted());
            FileDropCmd = new RelayCommand<DragEventArgs>(FileDropMethod);
            RightKeyCmd = new RelayCommand<ConvertType>(RightKeyMethod);
            SwitchConvertTypeCmd = new RelayCommand<ConvertType>(SwitchConvertType);
            CopyErrorCmd = new RelayCommand<string>(CopyErrorAction);

            // The to-PDF list sends ItemFileDeleteArgs, the PDF lists ItemFileDeletePDFArgs; each
            // page removes only a task its shown list holds.
            WeakReferenceMessenger.Default.Register<ItemFileDeleteArgs>(this, (r, m) => OnItemDeleteMessage(m.Content));
            WeakReferenceMessenger.Default.Register<ItemFileDeletePDFArgs>(this, (r, m) => OnItemDeleteMessage(m.Content));

            // A change of account re-prepares finished tasks. The VIP flag is read from
            // SettingService when the event fires.
            AppManager.Current.Account.UserChanged += (s, e) => DefaultAccount_CurrentVipStatusChanged(Helper.SettingService.Instance.IsVip);

            // The worker exists from construction on, and it blocks on WaitHandle until the first
            // task is queued.
            StartUpdateThread();
        }

        private void OnItemDeleteMessage(object content)
        {
            // A delete message can name a task of another page or of another list. Only a task
            // that is in the shown list and allows deletion is removed.
            if (content is ConvertTaskModel model && CurrentList != null && CurrentList.Contains(model) && model.CanBeDeleted())
            {
                ItemFileDeleteMethod(model);
            }
        }

        protected virtual void DefaultAccount_CurrentVipStatusChanged(bool isVip)
        {
            ReprepareCompletedTask();
        }

        protected virtual void SwitchConvertType(ConvertType convertType)
        {
            ShowConvertType = convertType;
        }

        /// <summary>
        /// Removes one task from the shown list and stops listening to it.
        /// </summary>
        protected virtual void ItemFileDeleteMethod(object obj)
        {
            if (!(obj is ConvertTaskModel model) || CurrentList == null)
                return;
            CurrentList.Remove(model);
            // The handler is detached before Dispose, so the removed model no longer drives the
            // completion logic or the list refresh.
            model.PropertyChanged -= ConvertTaskModel_PropertyChanged;
            model.Dispose();
            RefreshListState();
        }

        protected virtual bool CanClearAllTask()
        {
            // Clearing is blocked while any shown task is loading or executing, so a running task
            // cannot be disposed by a clear.
            return CurrentList != null && CurrentList.Count > 0
                && !CurrentList.Any(o => o.LoadState == LoadState.Loading || o.ExecuteState == ExecuteState.Executing);
        }

        protected virtual void ClearAllTask()
        {
            if (CurrentList == null)
                return;
            // Each task is detached and disposed before the collection is emptied.
            foreach (var data in CurrentList.ToList())
            {
                data.PropertyChanged -= ConvertTaskModel_PropertyChanged;
                data.Dispose();
            }
            CurrentList.Clear();
            // The drain runs under LockObj so the worker cannot dequeue in the middle of it. The
            // catch ends the loop if Dequeue throws on an empty queue.
            lock (LockObj)
            {
                while (TaskQueue.Count > 0)
                {
                    try
                    {
                        TaskQueue.Dequeue();
                    }
                    catch
                    {
                        break;
                    }
                }
            }
            // Batch bookkeeping starts over, so the next success rate counts only tasks started
            // after the clear.
            CompletedTasks.Clear();
            ConvertingQueue.Clear();
            RefreshListState();
        }

        protected virtual void SelectAll()
        {
            if (CurrentList == null)
                return;
            // This works as a toggle. When every task is ticked, all are unticked; otherwise, all
            // are ticked.
            var selected = !IsAllSelected;
            CurrentList.ToList().ForEach(o => o.Selected = selected);
            RefreshListState();
        }

        private void SelectOutputPath()
        {
            // The dialog opens at the current custom folder.
            var dialog = new System.Windows.Forms.FolderBrowserDialog { ShowNewFolderButton = true, SelectedPath = OutputCustomPath };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                OutputCustomPath = dialog.SelectedPath;
                // Picking a folder also switches the output to that folder. Each setter
                // re-prepares finished tasks when its value changes.
                IsOutputOriginalPath = false;
            }
        }

        /// <summary>
        /// Does nothing by default. A page overrides it to handle rating a result.
        /// </summary>
        protected virtual void Rate(ConvertTaskModel convertTaskModel)
        {
        }

        public void CopyErrorAction(string error)
        {
            if (string.IsNullOrEmpty(error))
                return;
            try
            {
                // A clipboard failure is swallowed, so copying an error text never raises an
                // exception.
                Clipboard.SetText(error);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the task for a file and adds it to the page; null when the page does not take the
        /// file.
        /// </summary>
        protected virtual ConvertTaskModel GenerateNewTask(FileInfo fileInfo)
        {
            // CreateTaskModel decides whether the file is accepted. AddNewTask passes a null
            // result through unchanged.
            return AddNewTask(CreateTaskModel(fileInfo));
        }

        protected ConvertTaskModel AddNewTask(ConvertTaskModel taskModel)
        {
            if (taskModel == null)
                return null;

            // The task is added to the list before the subscription is made, and the subscription
            // lets its state changes drive the completion path and list refresh.
            AddGeneratedTask(taskModel);
            taskModel.PropertyChanged += ConvertTaskModel_PropertyChanged;
            RefreshListState();
            App.ClearExeAction();
            return taskModel;
        }

        /// <summary>
        /// True when a task for the same source file is already in the list.
        /// </summary>
        protected bool CheckTaskExistState(List<ConvertTaskModel> taskModels, ConvertTaskModel taskModel)
        {
            // Paths are compared ignoring case, so "C:\A.pdf" and "c:\a.pdf" count as the same
            // source.
            return taskModels.Any(p => string.Equals(p.SourcePath, taskModel.SourcePath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A finished task is set back to Prepared after a setting changes, so starting again
        /// applies the new setting.
        /// </summary>
        protected void ReprepareCompletedTask()
        {
            if (CurrentList == null)
                return;
            foreach (var item in CurrentList.ToList())
            {
                // Each task decides in ReprepareIfNeed whether its state goes back. The loop runs
                // over a copy of the list.
                item.ReprepareIfNeed();
            }
            StartAllConvertCmd?.NotifyCanExecuteChanged();
        }

        protected void RefreshListState()
        {
            AddFileCmd?.NotifyCanExecuteChanged();
            StartAllConvertCmd?.NotifyCanExecuteChanged();
            ClearAllTaskCmd?.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsDisplayGuidance));
            OnPropertyChanged(nameof(IsAllSelected));
            OnPropertyChanged(nameof(SelectedCount));
        }

        protected virtual bool CanStartAllConvert()
        {
            // The command is enabled once any task is ticked, even if none of them can start.
            // StartAllConvert skips those that cannot.
            return CurrentList != null && CurrentList.Any(v => v.Selected);
        }

        /// <summary>
        /// Queues every selected, prepared task of the shown list.
        /// </summary>
        protected virtual void StartAllConvert()
        {
            if (CurrentList == null)
                return;
            foreach (var taskModel in CurrentList.ToList())
            {
                // Only tasks that are both ticked and startable are queued. Running or waiting
                // tasks fail CanBeStarted, so they are not queued twice.
                if (taskModel.Selected && taskModel.CanBeStarted())
                {
                    Enqueue(taskModel);
                }
            }
        }

        protected virtual void StartConvert(ConvertTaskModel taskModel)
        {
            if (taskModel != null && taskModel.CanBeStarted())
            {
                Enqueue(taskModel);
            }
        }

        protected virtual void Retry(ConvertTaskModel taskModel)
        {
            if (taskModel == null || !taskModel.CanBeRetried())
                return;
            // A retried task goes back to Prepared first. Enqueue then moves it to its waiting
            // state, just as a first start does.
            taskModel.ExecuteState = ExecuteState.Prepared;
            Enqueue(taskModel);
        }

        private void Enqueue(ConvertTaskModel taskModel)
        {
            // The task is in its waiting state before the worker can see it in the queue.
            taskModel.Wait();
            lock (LockObj)
            {
                TaskQueue.Enqueue(taskModel);
            }
            // Set is called after the lock is released, so the worker that wakes finds the task
            // already queued.
            WaitHandle.Set();
        }

        private void StartUpdateThread()
        {
            UpdateThread = new Thread(() =>
            {
                while (true)
                {
                    // The worker blocks while the limit is reached. The completion handler's Set
                    // frees it once a task reaches Succeed or Failed.
                    if (ConvertingQueue.Count >= MaxConcurrentTaskCount)
                        WaitHandle.WaitOne();
                    ConvertTaskModel taskModel = null;
                    // The count check and the Dequeue share one lock, so ClearAllTask cannot empty
                    // the queue between them.
                    lock (LockObj)
                    {
                        if (TaskQueue.Count > 0)
                            taskModel = TaskQueue.Dequeue();
                    }
                    // If the queue was empty, the worker waits until the next Enqueue signals
                    // WaitHandle.
                    if (taskModel != null)
                    {
                        // The task is added before Execute, so the completion handler, which can
                        // fire during or after Execute, finds it and removes it.
                        ConvertingQueue.Add(taskModel);
                        try
                        {
                            // Execute runs on this worker thread. While it runs, no other task is
                            // dequeued.
                            taskModel.Execute();
                        }
                        catch (Exception ex)
                        {
                            // An exception marks the task Failed. That raises PropertyChanged and
                            // runs the same completion path as any other failure.
                            taskModel.ExecuteFailedReason = ex.Message;
                            taskModel.ExecuteState = ExecuteState.Failed;
                        }
                    }
                    else
                        WaitHandle.WaitOne();
                }
            })
            {
                // As a background thread it does not keep the process running after the main
                // window closes.
                IsBackground = true,
                Name = KeepAliveThreadName()
            };
            UpdateThread.Start();
        }

        /// <summary>
        /// May be raised on the worker thread, so UI-bound updates go through the dispatcher.
        /// </summary>
        protected void ConvertTaskModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var convertTaskModel = sender as ConvertTaskModel;
            if (convertTaskModel == null)
                return;
            // Only ExecuteState can end a task. Selected and LoadState affect only the list state
            // and the commands.
            if (e.PropertyName == nameof(ConvertTaskModel.ExecuteState))
            {
                var state = convertTaskModel.ExecuteState;
                if (state == ExecuteState.Succeed)
                    ConvertTaskSucceed(convertTaskModel);
                if (state == ExecuteState.Failed)
                    ConvertTaskFailed(convertTaskModel);
                // Succeed and Failed both count as completion. The subclass callbacks above run
                // first, on the thread that raised the change.
                if (state == ExecuteState.Succeed || state == ExecuteState.Failed)
                {
                    // Remove is false for a task this worker is not running. Such a task adds
                    // nothing to the batch, and a second Succeed or Failed notice for the same
                    // task is not counted twice.
                    if (ConvertingQueue.Remove(convertTaskModel))
                    {
                        CompletedTasks.Add(convertTaskModel);
                        // This frees a slot, so the worker can leave its limit wait.
                        WaitHandle.Set();
                        if (ConvertingQueue.Count == 0 && TaskQueue.Count == 0)
                        {
                            // CompletedTasks holds at least the task just added, so the division
                            // is never by zero. For example, 2 succeeded out of 3 gives 2 * 1d /
                            // 3, which is about 0.667.
                            var successRate = (float)(CompletedTasks.Count(o => o.ExecuteState == ExecuteState.Succeed) * 1d / CompletedTasks.Count);
                            // The list is cleared before the callback, so a batch started from
                            // inside AllConvertTaskCompleted counts from zero.
                            CompletedTasks.Clear();
                            AllConvertTaskCompleted(successRate);
                        }
                    }
                }
                // This handler can run on the worker thread, and the commands and bindings must be
                // updated on the UI thread.
                RunOnUI(RefreshListState);
            }
            else if (e.PropertyName == nameof(ConvertTaskModel.Selected) || e.PropertyName == nameof(ConvertTaskModel.LoadState))
            {
                RunOnUI(RefreshListState);
            }
        }

        protected static void RunOnUI(Action action)
        {
            // Without a WPF application or dispatcher, or when already on the UI thread, the
            // action runs inline. Invoke is synchronous, so the worker waits until the UI update
            // has finished.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
    }
}
