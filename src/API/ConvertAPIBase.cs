using System;
using System.Threading;

namespace PDFConverter.API
{
    /// <summary>
    /// 处理API基类: a worker runs one task (Convert) and reports through the three events, each
    /// carrying the task id. GetAdvancingProgress starts a progress that creeps towards 99 until
    /// GetProgressModel reports the end.
    /// </summary>
    internal abstract class ConvertAPIBase
    {
        /// <summary>处理进度 (id, 0-100)</summary>
        public event Action<int, float> OnConvertProcessChanged;

        /// <summary>处理完成 (id, target path)</summary>
        public event Action<int, string> OnConvertCompleted;

        /// <summary>处理失败 (id, reason)</summary>
        public event Action<int, string> OnConvertFailed;

        protected PDFConvertArg PDFConvertArg { get; }

        private Timer progressTimer;
        private float progress;
        private readonly object progressLock = new object();

        protected ConvertAPIBase(PDFConvertArg arg)
        {
            PDFConvertArg = arg ?? throw new ArgumentNullException(nameof(arg));
        }

        /// <summary>
        /// For callers that hand the three callbacks over at construction.
        /// </summary>
        protected ConvertAPIBase(PDFConvertArg arg, Action<int, float> processChanged, Action<int, string> completed, Action<int, string> failed) : this(arg)
        {
            if (processChanged != null) OnConvertProcessChanged += processChanged;
            if (completed != null) OnConvertCompleted += completed;
            if (failed != null) OnConvertFailed += failed;
        }

        internal abstract void Convert();

        internal abstract void Cancel();

        /// <summary>
        /// 开始进度: reports 1 at once, then every 200 ms a tenth of what is left up to 99.
        /// </summary>
        protected void GetAdvancingProgress()
        {
            lock (progressLock)
            {
                progressTimer?.Dispose();
                progress = 1f;
                OnProgress(PDFConvertArg.TaskID, progress);
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    // Reported under the lock, so no progress follows the end of the task.
                    lock (progressLock)
                    {
                        if (progressTimer != timer) return;
                        progress += (99f - progress) / 10f;
                        OnProgress(PDFConvertArg.TaskID, progress);
                    }
                }, null, Timeout.Infinite, Timeout.Infinite);
                progressTimer = timer;
                timer.Change(200, 200);
            }
        }

        /// <summary>
        /// 进度结果: when finished, stops the progress and reports success with the target path or
        /// failure with the reason; otherwise nothing is reported.
        /// </summary>
        protected void GetProgressModel(bool isFinish, bool isSuccess, string targetPath, string failedReason = "")
        {
            if (!isFinish)
            {
                return;
            }
            if (isSuccess)
            {
                OnCompleted(PDFConvertArg.TaskID, targetPath);
            }
            else
            {
                OnFailed(PDFConvertArg.TaskID, failedReason);
            }
        }

        protected void OnProgress(int id, float value)
        {
            OnConvertProcessChanged?.Invoke(id, value);
        }

        protected void OnCompleted(int id, string targetPath)
        {
            StopProgress();
            OnConvertCompleted?.Invoke(id, targetPath);
        }

        protected void OnFailed(int id, string failedReason)
        {
            StopProgress();
            OnConvertFailed?.Invoke(id, failedReason);
        }

        private void StopProgress()
        {
            lock (progressLock)
            {
                progressTimer?.Dispose();
                progressTimer = null;
            }
        }
    }
}
