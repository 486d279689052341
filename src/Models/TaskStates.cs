namespace PDFConverter.Models
{
    /// <summary>
    /// 任务执行状态: Waiting -> Executing -> Succeed/Failed; Prepared once the file is loaded.
    /// </summary>
    public enum ExecuteState
    {
        None,
        Prepared,
        Waiting,
        Executing,
        Succeed,
        Failed,
    }

    /// <summary>
    /// 文件加载状态
    /// </summary>
    public enum LoadState
    {
        None,
        Loading,
        Loaded,
        Failed,
        ReadFailure,
    }
}
