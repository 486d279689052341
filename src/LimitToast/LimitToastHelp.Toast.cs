using HandyControl.Controls;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Utils;
using PDFConverter.ViewModel;
using PDFConverter.ViewModels;
using System.Threading.Tasks;

namespace PDFConverter.LimitToast
{
    /// <summary>
    /// 限制提示帮助: the limit toast (LimitToastControl with its LimitToastViewModel).
    /// </summary>
    public static partial class LimitToastHelp
    {
        /// <summary>
        /// Shows a free user the limit toast over the window named by token: the free jobs left of
        /// Constants.ConvertNumberOfTrials and a way to the goods window. A VIP gets no toast and true.
        /// beforeStart asks before a job: true when the user goes on, which he can while free jobs are
        /// left. overLimit tells the user the job is beyond the free limit whatever the count: he can't
        /// go on (false). Otherwise (after a job) the toast only informs; true when the user chose to
        /// go on. The result is reported to the analytics under eventName.
        /// </summary>
        public static async Task<bool> ShowLimitToastAsync(string eventName, ConvertType convertType, bool overLimit = false, bool beforeStart = false,
            bool unused = false, FunctEventType functEventType = FunctEventType.Function_Default, string token = "MainWindow")
        {
            if (SettingService.Instance.IsVip)
            {
                return true;
            }
            var result = new TaskCompletionSource<bool>();
            var dialog = Dialog.Show<LimitToastControl>(token);
            var viewModel = (LimitToastViewModel)((LimitToastControl)dialog.Content).DataContext;
            viewModel.ConvertType = convertType;
            viewModel.Title = LanguageHelper.GetValue("LimitToast_Title");
            viewModel.Message = LanguageHelper.GetValue(overLimit ? "LimitToast_OverLimit" : "LimitToast_Message");
            viewModel.FreeUseLimit = overLimit ? 0 : Constants.ConvertNumberOfTrials;
            viewModel.UseCount = ViewModelLocator.Instance.Main.GetUseCount();
            viewModel.Closed = goOn =>
            {
                result.TrySetResult(goOn);
                dialog.Close();
            };
            dialog.Closed += (s, e) => result.TrySetResult(false);

            var goesOn = await result.Task;
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, convertType.ToString(), "LimitToast",
                beforeStart ? (goesOn ? "Continue" : "Cancel") : "Close", functEventType.ToString());
            return goesOn;
        }
    }
}
