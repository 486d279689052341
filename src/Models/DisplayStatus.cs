/*
 * Plain holder pairing a task's load state with its execute state; it raises no change events of
 * its own, so BaseTaskModel announces its updates.
 */
namespace PDFConverter.Models
{
    /// <summary>
    /// 任务显示状态
    /// </summary>
    public class DisplayStatus
    {
        public LoadState LoadState { get; set; }

        public ExecuteState ExecuteState { get; set; }

        public DisplayStatus(LoadState loadState, ExecuteState executeState)
        {
            this.LoadState = loadState;
            this.ExecuteState = executeState;
        }
    }
}
