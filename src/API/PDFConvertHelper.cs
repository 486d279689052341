/*
 * Queues PDF conversion requests and hands them, in enqueue order, to PDFConvertAPI on one
 * background thread. The static constructor builds the shared Instance and starts that thread the
 * first time the type is used. ToPDF and PDFTo turn a DocumentInfoModel into a PDFConvertArg, add
 * it to UpdateQueue under lockObj and then signal _wh. The thread takes items off the queue under
 * the same lock and blocks on _wh whenever the queue is empty. The three callback fields are read
 * as each task is taken off the queue, so a callback assigned later only affects tasks taken after
 * that.
 */
using PDFConverter.Models;
using PDFConverter.Services;
using System;
using System.Collections.Generic;
using System.Text;

namespace PDFConverter.API
{
    /// <summary>
    /// 转换帮助类
    /// </summary>
    internal class PDFConvertHelper
    {
        /// <summary>
        /// The setter is public, but replacing Instance does not move the running worker thread,
        /// which keeps draining the queue of the first instance.
        /// </summary>
        public static PDFConvertHelper Instance { get; set; }

        static PDFConvertHelper()
        {
            // A static constructor runs once, before the first access to any static member or the
            // first construction, so Instance and its thread exist before any caller reaches ToPDF
            // or PDFTo.
            Instance = new PDFConvertHelper();

            //启动线程轮询检测
            Instance.StartUpdateThread();
        }

        /// <summary>
        /// 状态轮询
        /// </summary>
        private System.Threading.Thread updateThread;

        /// <summary>
        /// 创建更新线程
        /// </summary>
        private void StartUpdateThread()
        {
            // One consumer thread starts queued tasks one at a time, in the order they were
            // enqueued.
            updateThread = new System.Threading.Thread(() =>
            {
                // The loop has no exit; the thread ends only with the process, which IsBackground
                // allows to close without waiting for it.
                while (true)
                {
                    bool isExcute = false;
                    PDFConvertArg arg = null;
                    lock (lockObj)
                    {
                        // The emptiness test and the Dequeue run inside one lock, so an Enqueue
                        // from ToPDF or PDFTo cannot slip in between them.
                        isExcute = UpdateQueue.Count > 0;
                        if (isExcute)
                        {
                            arg = UpdateQueue.Dequeue();
                        }
                    }

                    if (isExcute)
                    {
                        // The delegate fields are copied into the new PDFConvertAPI here, so the
                        // callbacks it uses are those assigned at the moment the task is taken off
                        // the queue.
                        var pdfAPI = new PDFConvertAPI(arg, OnConvertProcessChanged, OnConvertCompleted, OnConvertFaild);
                        // Convert only starts the task, so queued tasks run side by side.
                        pdfAPI.Convert();
                    }
                    else
                    {
                        // An AutoResetEvent stays signalled if Set came while the thread was busy,
                        // so WaitOne then returns at once and the loop re-checks the queue.
                        // Several Sets collapse into one signal, but no item is lost because each
                        // pass takes one item and only waits once the queue is empty.
                        _wh.WaitOne();
                    }
                }
            })
            {
                // A background thread does not keep the application alive after the main window
                // closes.
                IsBackground = true,
                Name = "UpdateToAPIThread"
            };
            updateThread.Start();
        }


        private Queue<PDFConvertArg> UpdateQueue = new Queue<PDFConvertArg>();

        /// <summary>
        /// Created unsignalled, so the worker blocks until the first enqueue calls Set.
        /// </summary>
        private System.Threading.EventWaitHandle _wh = new System.Threading.AutoResetEvent(false);


        /// <summary>
        /// 处理进度
        /// </summary>
        public System.Action<int, float> OnConvertProcessChanged;

        /// <summary>
        /// 处理完成
        /// </summary>
        public System.Action<int, string> OnConvertCompleted;

        /// <summary>
        /// 处理失败
        /// </summary>
        public System.Action<int, string> OnConvertFaild;

        private object lockObj = new object();

        /// <summary>
        /// A separately constructed instance has its own queue and no thread draining it; only
        /// Instance has a worker.
        /// </summary>
        public PDFConvertHelper()
        {
        }

        /// <summary>
        /// 转为PDF
        /// </summary>
        /// <param name="documentInfoModel"></param>
        public void ToPDF(DocumentInfoModel documentInfoModel)
        {

            // The input type comes from the source file's extension with the dot removed, so an
            // Extension of ".docx" gives Arg_Type "docx".
            string convertUrl = @"http://doc2pdf.market.alicloudapi.com/v1/convert";
            PDFConvertArg arg = new PDFConvertArg()
            {
                FileNameWithoutExtension = documentInfoModel.Name,
                FileFullPath = documentInfoModel.InputFullPath,
                ConvertURL = convertUrl,
                TaskID = documentInfoModel.ID,
                Arg_Type = documentInfoModel.Extension.TrimStart('.'),
                SavePath = documentInfoModel.SavePath,
                OutPutExtension = documentInfoModel.SaveExtension.TrimStart('.')
            };
            // The same lock as the worker's dequeue, because Queue<T> is not safe for concurrent
            // use.
            lock (lockObj)
            {
                UpdateQueue.Enqueue(arg);
            }
            // Set is called after the lock is released, so the woken worker can take the lock
            // straight away.
            _wh.Set();
        }

        /// <summary>
        /// PDF转为其他格式
        /// </summary>
        /// <param name="documentInfoModel"></param>
        /// <returns></returns>
        public void PDFTo(DocumentInfoModel documentInfoModel)
        {
            // Both Arg_Type and OutPutExtension are taken from SaveExtension here; a SaveExtension
            // of ".docx" sets both to "docx".
            string convertUrl = @"http://pdf2doc.market.alicloudapi.com/v1/convert";
            PDFConvertArg arg = new PDFConvertArg()
            {
                FileNameWithoutExtension = documentInfoModel.Name,
                FileFullPath = documentInfoModel.InputFullPath,
                ConvertURL = convertUrl,
                TaskID = documentInfoModel.ID,
                Arg_Type = documentInfoModel.SaveExtension.TrimStart('.'),
                SavePath = documentInfoModel.SavePath,
                OutPutExtension = documentInfoModel.SaveExtension.TrimStart('.')
            };
            lock (lockObj)
            {
                UpdateQueue.Enqueue(arg);
            }
            // Wakes the worker, or leaves the event signalled if the worker is busy, so this task
            // is picked up on a later pass.
            _wh.Set();
        }
    }
}
