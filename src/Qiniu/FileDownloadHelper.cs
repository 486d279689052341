/*
 * Turns WebClient's event-based file download into an awaitable Task. The completion event calls
 * the caller's handler and then completes a TaskCompletionSource, which the method awaits.
 * Progress events go straight to the caller's handler.
 */
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;

namespace PDFConverter.Qiniu
{
    public class FileDownloadHelper
    {
        public static async Task AsyncDownFile(string url, string filename, object token,AsyncCompletedEventHandler completed, 
            DownloadProgressChangedEventHandler progress,System.Action OnException)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            using (var webClient = new WebClient())
            {
                webClient.DownloadFileCompleted += (sender, e) =>
                {
                    completed(sender, e);
                    // The caller's handler runs first, so code after the await sees its effects;
                    // errors during the transfer arrive in the event args, and the task still
                    // completes.
                    taskCompletionSource.TrySetResult(true);
                };
                webClient.DownloadProgressChanged += progress;
                try
                {
                    webClient.DownloadFileAsync(new System.Uri(url), filename, token);
                }
                catch (WebException e)
                {
                    // Only a WebException thrown while starting the download lands here; it faults
                    // the awaited task after OnException runs.
                    OnException?.Invoke();
                    taskCompletionSource.TrySetException(e);
                }
            }

            await taskCompletionSource.Task;
        }
    }
}
