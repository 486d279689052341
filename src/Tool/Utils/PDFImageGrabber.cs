/*
 * Queues page-image requests for PdfiumViewer documents and renders them in the background,
 * waiting whenever six or more renders are in progress. GrabberPDFImageForIndex records a task in
 * TaskPool and TaskQueue and signals WaitHandle. A single background loop, started by the
 * constructor, takes the most recently queued task and hands it to a thread-pool Task that calls
 * ImageHelp.GetImageFromPDFDocument and then the task's callback. Finished and failed tasks leave
 * RunningTasks and signal the loop again so it can start the next one. CancelTask drops a task
 * whose status is Waiting.
 */
using PDFConverter.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PdfiumViewer;

namespace PDFConverter.Tool.Utils
{
    /// <summary>
    /// PDF获取图片和其他资源队列的管理类
    /// </summary>
    public class PDFImageGrabber
    {
        private static readonly PDFImageGrabber instance;

        /// <summary>
        /// The static constructor builds the single instance, and that constructor starts the loop
        /// thread, so the first use of the type starts the thread.
        /// </summary>
        static PDFImageGrabber()
        {
            instance = new PDFImageGrabber();
        }

        private PDFImageGrabber()
        {
            StartUpdateThread();
        }

        public static PDFImageGrabber Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 任务池，Key为任务ID，一个任务是一个获取PDF某一页(当前页获取缩略图或大图)
        /// </summary>
        private Dictionary<string, PDFImageGrabberTask> TaskPool = new Dictionary<string, PDFImageGrabberTask>();

        /// <summary>
        /// 任务队列
        /// </summary>
        protected List<PDFImageGrabberTask> TaskQueue = new List<PDFImageGrabberTask>();

        /// <summary>
        /// 运行中的任务
        /// </summary>
        protected List<PDFImageGrabberTask> RunningTasks = new List<PDFImageGrabberTask>();

        /// <summary>
        /// 控制线程
        /// </summary>
        protected Thread UpdateThread;
        /// <summary>
        /// 最大同时执行的任务数量
        /// </summary>
        protected int MaxConcurrentTaskCount = 6;

        /// <summary>
        /// 锁
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// 创建事件通知
        /// </summary>
        protected EventWaitHandle WaitHandle = new AutoResetEvent(false);



        /// <summary>
        /// 获取PDF某一页的图片
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <param name="document">PDF 文档</param>
        /// <param name="pageIndex">页码索引 从0开始</param>
        /// <param name="isThumbnail">是否获取缩略图</param>
        /// <param name="grabCallback">获取后回调</param>
        public void GrabberPDFImageForIndex(string taskId, PdfDocument document, int pageIndex, bool isThumbnail, bool isAutomaticSzie, PDFImageGrabberTask.GrabCallback grabCallback)
        {
            // Tasks stay in TaskPool after they finish, so a later request with the same taskId
            // re-queues the existing task with the new callback instead of creating another one.
            PDFImageGrabberTask task;
            if (!this.TaskPool.TryGetValue(taskId, out task))
            {
                task = new PDFImageGrabberTask(taskId, document, pageIndex, isThumbnail, isAutomaticSzie)
                {
                    GrabHandler = grabCallback,
                };
                this.TaskPool.Add(taskId, task);
                this.TaskQueue.Add(task);
            }
            else
            {
                if (task.TaskStatus == TaskStatus.Running)
                {
                    // A task that is rendering is left alone, and the new callback is not stored,
                    // so only the earlier callback receives that result.
                    return;
                }
                task.IsCancelled = false;
                task.TaskStatus = TaskStatus.Waiting;
                task.GrabHandler = grabCallback;
                // Removing and re-adding moves the task to the end of the list, the end the loop
                // takes from, so the latest request is served first. For example, with a queue of
                // [A,B,C], asking for A again gives [B,C,A], and A starts next.
                this.TaskQueue.Remove(task);
                this.TaskQueue.Add(task);
            }
            this.WaitHandle.Set();
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="taskId"></param>
        public void CancelTask(string taskId)
        {
            PDFImageGrabberTask task;
            if (this.TaskPool.TryGetValue(taskId, out task))
            {
                // Only a task whose status is Waiting is cancelled; any other task keeps its pool
                // entry.
                if (task != null && task.TaskStatus == TaskStatus.Waiting)
                {
                    task.IsCancelled = true;
                    this.TaskQueue.Remove(task);
                    this.TaskPool.Remove(taskId);
                    this.WaitHandle.Set();
                }
            }
        }

        private void StartUpdateThread()
        {
            this.UpdateThread = new Thread(() =>
            {
                while (true)
                {
                    // With six tasks running, the loop sleeps until a finishing task or a new
                    // request signals WaitHandle.
                    if (this.RunningTasks.Count >= MaxConcurrentTaskCount)
                    {
                        this.WaitHandle.WaitOne();
                    }

                    var canStart = false;
                    PDFImageGrabberTask task = null;
                    lock (this.locker)
                    {
                        canStart = this.TaskQueue.Count > 0;
                        if (canStart)
                        {
                            // LastOrDefault takes the newest entry, so the queue runs last in,
                            // first out.
                            task = this.TaskQueue.LastOrDefault();
                            if (this.TaskQueue.Contains(task))
                            {
                                this.TaskQueue.Remove(task);
                            }
                        }
                    }
                    if (canStart)
                    {
                        this.RunningTasks.Add(task);
                        //开启具体的图片获取线程
                        Task.Run(() =>
                        {
                            try
                            {
                                if (task == null)
                                {
                                    return;
                                }
                                task.TaskStatus = TaskStatus.Running;
                                var image = ImageHelp.GetImageFromPDFDocument(task.PdfDocument, task.PdfPageIndex, task.IsThumbnailTask, task.IsAutomaticSzie);
                                //获取完成
                                task.TaskStatus = TaskStatus.Finished;
                                // The callback runs on the thread-pool thread, before the task
                                // leaves RunningTasks.
                                task.GrabHandler?.Invoke(task.TaskId, image);
                                this.RunningTasks.Remove(task);
                                this.WaitHandle.Set();
                            }
                            catch (Exception)
                            {
                                // If rendering throws, no callback is made for this task, but its
                                // slot is still freed and the loop is signalled.
                                this.RunningTasks.Remove(task);
                                this.WaitHandle.Set();
                            }
                        });
                    }
                    else
                    {
                        // With an empty queue the loop sleeps until a request arrives.
                        // AutoResetEvent stays signalled after a Set made while no thread waits,
                        // so a request that lands between the check and this wait still wakes the
                        // loop.
                        this.WaitHandle.WaitOne();
                    }
                }
            })
            {
                // As a background thread, it does not keep the process alive when the application
                // exits.
                IsBackground = true,
                Name = "ImageGrabberThread"
            };
            this.UpdateThread.Start();
        }



    }
}
