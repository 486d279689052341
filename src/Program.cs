/*
 * Launches the application through the shared TorlavexApp instance, passing command-line arguments
 * and startup settings.
 */
using System;
using Torlavex.AppBase;
using System.Windows.Interop;

namespace PDFConverter
{
    class Program
    {
        /// <summary>
        /// WPF requires the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            TorlavexApp.Instance.Run(new AppBootstrapOptions
            {
                Args = args,
                IsSingleInstance = true,
                ShowStartupWindowBeforeMainWindow = true,
                ProcessRenderMode = RenderMode.Default
            });
        }
    }

}
