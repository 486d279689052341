/*
 * Runs an action on the UI thread: immediately when the caller already has dispatcher access,
 * otherwise queued asynchronously through BeginInvoke. Without a current application it falls back
 * to the calling thread's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace PDFConverter.Helper
{
    public class DispatcherHelper
    {   /// <summary>
        ///   执行方法,
        ///   检查如果不是主线程是则执行异步在主线程执行
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            //检查权限
            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }
            dispatcher.BeginInvoke(action);
        }
    }
}
