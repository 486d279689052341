// Stand-in for HandyControl's dialog extensions: hand the shown view's view model to the caller and
// wait until the dialog closes for the view model's Result.
using System;
using System.Threading.Tasks;
using System.Windows;
using HandyControl.Controls;

namespace HandyControl.Tools.Extension
{
    public static class DialogExtension
    {
        /// <summary>Calls configure with the view's DataContext when it is a TViewModel.</summary>
        public static Dialog Initialize<TViewModel>(this Dialog dialog, Action<TViewModel> configure)
        {
            if ((dialog.Content as FrameworkElement)?.DataContext is TViewModel viewModel)
                configure?.Invoke(viewModel);
            return dialog;
        }

        /// <summary>
        /// Gives an IDialogResultable view model the CloseAction that closes the dialog; completes with its
        /// Result (default without one) once the dialog is closed by either route.
        /// </summary>
        public static Task<TResult> GetResultAsync<TResult>(this Dialog dialog)
        {
            var done = new TaskCompletionSource<TResult>();
            var resultable = (dialog.Content as FrameworkElement)?.DataContext as IDialogResultable<TResult>;
            if (resultable != null)
                resultable.CloseAction = dialog.Close;
            dialog.Closed += (s, e) => done.TrySetResult(resultable != null ? resultable.Result : default);
            return done.Task;
        }
    }
}
