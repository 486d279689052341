/*
 * Keeps a list of print tasks for a view, lets the user select, clear and queue them, and runs
 * queued tasks on a background thread, up to MaxConcurrentTaskCount at a time (one by default).
 * Commands built in the constructor call the selection, delete and start methods, and
 * StartAllConvert puts selected Prepared tasks into TaskQueue and signals WaitHandle. The worker
 * thread dequeues under LockObj, moves each task into ConvertingQueue and calls Execute, waiting
 * on WaitHandle whenever the queue is empty or the cap is reached. Property changes on each task
 * come back through ConvertTaskModel_PropertyChanged, which moves finished tasks to
 * CompletedTasks, wakes the worker and reports a success rate once everything has drained.
 * Subclasses supply the list, task creation and the outcome hooks.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using PDFConverter.Category;
using PDFConverter.Enums;
using PDFConverter.Models;
using PDFConverter.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using PDFConverter.Views;
using PDFConverter.Services;
using System.IO;
using PDFConverter.LimitToast;
using System.Windows.Controls;

namespace PDFConverter.ViewModel
{
    public abstract class PrintViewModelBase : ObservableObject
    {
        /// <summary>
        /// Cap on tasks in ConvertingQueue; the worker blocks on WaitHandle once this many are
        /// running, so the default of 1 runs tasks strictly one at a time.
        /// </summary>
        protected int MaxConcurrentTaskCount = 1;
        /// <summary>
        /// Pending tasks: StartAllConvert enqueues, the worker thread dequeues under LockObj, and
        /// DeletAll drains.
        /// </summary>
        protected LinkedQueue<PrintTaskModel> TaskQueue = new LinkedQueue<PrintTaskModel>();
        /// <summary>
        /// Tasks finished since the last full drain, used only to compute the success rate and
        /// cleared after AllConvertTaskCompleted.
        /// </summary>
        protected List<PrintTaskModel> CompletedTasks = new List<PrintTaskModel>();
        protected List<PrintTaskModel> ConvertingQueue = new List<PrintTaskModel>();
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne and several Sets before a wait collapse
        /// into one; the worker rechecks TaskQueue on every loop, so queued tasks are still picked
        /// up.
        /// </summary>
        protected EventWaitHandle WaitHandle = new AutoResetEvent(false);
        protected object LockObj = new object();
        protected Thread UpdateThread;

        protected abstract string KeepAliveThreadName();
        protected abstract ObservableCollection<PrintTaskModel> CurrentList { get; }
        protected abstract void AddFileMethodAsync(AddFileBehaviorEnum AddFileBehavior);
        protected abstract bool CanAddFileMethod(AddFileBehaviorEnum AddFileBehavior);
        protected abstract PrintTaskModel CreateTaskModel(FileInfo fileInfo);
        protected abstract void AddGeneratedTask(PrintTaskModel taskModel);
        protected abstract void ConvertTaskSucceed(PrintTaskModel convertTaskModel);
        protected abstract void ConvertTaskFailed(PrintTaskModel convertTaskModel);
        protected abstract void AllConvertTaskCompleted(float successRate);

        public RelayCommand SelectAllCmd { get; set; }//全选
        public RelayCommand DeleteCmd { get; set; }//清空
        public bool IsAllSelected
        {
            get
            {
                // Compares the selected count to the total; an empty list gives 0 == 0 and a null
                // list gives null == null, so both report true.
                return CurrentList?.Where(o => o.Selected)?.ToList()?.Count == CurrentList?.Count;
            }
        }
        public RelayCommand<AddFileBehaviorEnum> AddFileCmd { get; set; }//添加文件
        public string SelectedCount
        {
            // For example 2 selected out of 5 gives 已选中(2/5).
            get { return CurrentList==null?"已选中(0/0)": $"已选中({CurrentList.Where(o => o.Selected)?.ToList()?.Count}/{CurrentList?.Count})"; }
        }
        /// <summary>
        /// 选中所有
        /// </summary>
        protected virtual void SelectAll()
        {
            if (CurrentList == null)
                return;
            var selectedCount = CurrentList.Where(o => o.Selected)?.ToList()?.Count;
            var allCount = CurrentList?.Count;
            // Toggles: when every item is already selected all are cleared, otherwise all are
            // selected; with 1 of 3 selected all three become selected, with 3 of 3 all three are
            // cleared.
            var selected = true;
            if (selectedCount == allCount)
                selected = false;
            CurrentList?.ToList()?.ForEach(o => o.Selected = selected);
            SelectAllCmd.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(IsAllSelected));
            OnPropertyChanged(nameof(SelectedCount));
        }
        /// <summary>
        /// 清空所有
        /// </summary>
        protected virtual void DeletAll()
        {
            if (CurrentList == null)
                return;
            // Iterates over a copy and unhooks the handler before Dispose so disposed items no
            // longer reach ConvertTaskModel_PropertyChanged; the items themselves stay in
            // CurrentList here.
            foreach (var data in CurrentList.ToList())
            {
                data.PropertyChanged -= ConvertTaskModel_PropertyChanged;
                data.Dispose();
            }
            CompletedTasks.Clear();
            ConvertingQueue.Clear();
            // Drains the pending queue one item at a time; a failing Dequeue ends the loop instead
            // of propagating.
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
        protected virtual bool CanSelectAll()
        {
            if (CurrentList == null)
                return false;
            // Select-all is unavailable while any item is still loading or executing.
            if (CurrentList.Where(o => o.LoadState == LoadState.Loading || o.ExecuteState == ExecuteState.Executing).ToList().Count > 0)
                return false;
            return true;
        }

        public PrintViewModelBase()
        {
            SelectAllCmd = new RelayCommand(SelectAll, CanSelectAll);
            AddFileCmd = new RelayCommand<AddFileBehaviorEnum>(AddFileMethodAsync, CanAddFileMethod);
            DeleteCmd = new RelayCommand(DeletAll);
            StartAllConvertCmd = new RelayCommand(StartAllConvert, CanStartAllConvert);

            // This runs from the base constructor, so KeepAliveThreadName is called before the
            // derived constructor body has run; an override must not rely on state set there.
            StartUpdateThread();
        }

        protected virtual BaseTaskModel GenerateNewTask(FileInfo fileInfo)
        {
            CommonLibrary.Log.Logger.LogInfo($"{MethodBase.GetCurrentMethod().DeclaringType.FullName} {MethodBase.GetCurrentMethod().Name}", null);
            var taskModel = CreateTaskModel(fileInfo);
            // A null from CreateTaskModel means nothing is added or subscribed and null is
            // returned.
            if (taskModel == null)
                return null;

            AddGeneratedTask(taskModel);
            // Subscribing lets this class follow the task's ExecuteState and Selected changes;
            // DeletAll removes the same handler.
            taskModel.PropertyChanged += ConvertTaskModel_PropertyChanged;
            SelectAllCmd.NotifyCanExecuteChanged();
            DeleteCmd.NotifyCanExecuteChanged();
            StartAllConvertCmd.NotifyCanExecuteChanged();
            App.ClearExeAction();
            return taskModel;
        }
        private void StartUpdateThread()
        {
            UpdateThread = new Thread(() =>
            {
                while (true)
                {
                    // At capacity the thread sleeps until a finished task calls WaitHandle.Set in
                    // ConvertTaskModel_PropertyChanged.
                    if (ConvertingQueue.Count >= MaxConcurrentTaskCount)
                        WaitHandle.WaitOne();
                    bool taskAdd = false;
                    PrintTaskModel taskModel = null;
                    lock (LockObj)
                    {
                        // The count test and the dequeue happen together under LockObj, so the
                        // task taken is the one the test saw.
                        taskAdd = TaskQueue.Count > 0;
                        if (taskAdd)
                            taskModel = TaskQueue.Dequeue();
                    }
                    if (taskAdd)
                    {
                        // Added before Execute so the capacity check on the next loop counts this
                        // task; with the default cap of 1 the next loop then waits until it
                        // finishes.
                        ConvertingQueue.Add(taskModel);
                        taskModel.Execute();
                    }
                    else
                        WaitHandle.WaitOne();
                }
            })
            {
                // Background thread, so the endless loop does not keep the process alive after the
                // UI exits.
                IsBackground = true,
                Name = KeepAliveThreadName()
            };
            UpdateThread.Start();
        }
        protected void ConvertTaskModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var convertTaskModel = sender as PrintTaskModel;
            // nameof yields only the property name, so these tests match by name whatever the
            // sender's type.
            if (e.PropertyName.Equals(nameof(ConvertTaskModel.ExecuteState)))
            {
                if (convertTaskModel.ExecuteState == ExecuteState.Succeed)
                {
                    ConvertTaskSucceed(convertTaskModel);
                }
                if (convertTaskModel.ExecuteState == ExecuteState.Failed)
                {
                    ConvertTaskFailed(convertTaskModel);
                }
                // Both end states move the task from ConvertingQueue to CompletedTasks and wake
                // the worker, which may be waiting at capacity.
                if (convertTaskModel.ExecuteState == ExecuteState.Succeed || convertTaskModel.ExecuteState == ExecuteState.Failed)
                {
                   
                    CompletedTasks.Add(convertTaskModel);
                    ConvertingQueue.Remove(convertTaskModel);
                    WaitHandle.Set();
                    if (ConvertingQueue.Count == 0 && TaskQueue.Count == 0)
                    {
                        // CompletedTasks holds at least the task just added, so the divisor is
                        // never zero; for example 3 succeeded out of 4 gives 0.75.
                        var successRate = (float)(CompletedTasks.FindAll(o => o.ExecuteState == ExecuteState.Succeed).ToList().Count * 1d / CompletedTasks.Count);
                        AllConvertTaskCompleted(successRate);
                        // Cleared so the next batch's rate counts only its own tasks.
                        CompletedTasks.Clear();
                    }
                }
                // Command and property notifications go through the UI dispatcher, whichever
                // thread raised the change.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SelectAllCmd.NotifyCanExecuteChanged();
                });
            }
            else if (e.PropertyName.Equals(nameof(ConvertTaskModel.Selected)))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SelectAllCmd.NotifyCanExecuteChanged();
                    OnPropertyChanged(nameof(IsAllSelected));
                    OnPropertyChanged(nameof(SelectedCount));
                });
            }
            else if (e.PropertyName.Equals(nameof(ConvertTaskModel.LoadState)))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {

                });
            }
        }
        protected virtual bool CanStartAllConvert()
        {
            if (CurrentList == null)
                return false;
            var list = CurrentList;
            if (list == null)
            {
                return false;
            }
            // Start is enabled when at least one item is selected, whatever its state.
            var num = list.Count((PrintTaskModel v) => v.Selected);
            return num > 0;
        }
        protected virtual void StartAllConvert()
        {
            CurrentList.ToList().ForEach((taskModel) =>
            {
                // Only selected tasks in Prepared state are queued, and each enqueue signals the
                // worker.
                if (taskModel.ExecuteState == ExecuteState.Prepared && taskModel.Selected)
                {
                    taskModel.Wait();
                    TaskQueue.Enqueue(taskModel);
                    WaitHandle.Set();
                }
            });
        }
        public RelayCommand StartAllConvertCmd { get; set; }
        public RelayCommand<ConvertTaskModel> StartConvertCmd { get; set; }
        public RelayCommand<ConvertTaskModel> RetryConvertCmd { get; set; }

        protected bool CheckTaskExistState(List<PrintTaskModel> taskModels, PrintTaskModel taskModel)
        {
            // Matches on SourcePath alone; an empty list gives false.
            var item = taskModels.FirstOrDefault(p => p.SourcePath == taskModel.SourcePath);
            if (item != null)
                return true;
            return false;
        }
    }
}
