// Stands in for the maker's framework (Torlavex, formerly Netpower): the app host that the
// program's start runs. Run keeps a single instance, creates the WPF application, shows the startup
// window while the loading handler and the auto sign-in run, then shows the main window.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Torlavex.AppBase;

namespace Torlavex.AppBase
{
    public class AppBootstrapOptions
    {
        public string[] Args { get; set; }
        public bool IsSingleInstance { get; set; }
        public bool ShowStartupWindowBeforeMainWindow { get; set; }
        public RenderMode ProcessRenderMode { get; set; }
    }
}

namespace Torlavex.App
{
    /// <summary>A later start of the program handed these arguments to the running one.</summary>
    public class StartupNextAppInstanceEventArgs : EventArgs
    {
        public StartupNextAppInstanceEventArgs(string[] args)
        {
            Args = args;
        }

        public string[] Args { get; }

        /// <summary>When left true, the host shows and activates the main window afterwards.</summary>
        public bool ActiveMainWindow { get; set; } = true;
    }

    public class AppExceptionEventArgs : EventArgs
    {
        public AppExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        /// <summary>Set true to keep the app running after a UI-thread exception.</summary>
        public bool Handled { get; set; }
    }

    public abstract class TorlavexAppCore<TApp> where TApp : Application, new()
    {
        /// <summary>The WPF application; null until Run creates it.</summary>
        protected TApp App { get; private set; }

        /// <summary>The arguments this start was given.</summary>
        protected string[] Args { get; private set; } = new string[0];

        /// <summary>When true, the main window waits for the auto sign-in; otherwise it runs alongside.</summary>
        protected virtual bool IsSyncInit => true;

        protected abstract Window CreateMainWindow();

        protected virtual Window CreateStartupWindow() => null;

        protected virtual Task<bool> StartupWindowLoadingHandler() => Task.FromResult(true);

        protected virtual Task<bool> TryAutoLoginAsync() => Task.FromResult(false);

        /// <summary>Runs after the application exists and before any window is shown.</summary>
        protected virtual void OnStartupConfiguration()
        {
        }

        protected virtual void OnStartupNextApp(StartupNextAppInstanceEventArgs e)
        {
        }

        protected virtual void OnException(AppExceptionEventArgs e)
        {
        }

        /// <summary>Runs the program; returns its exit code (0 for a later instance that handed on its args).</summary>
        public int Run(AppBootstrapOptions options)
        {
            Args = options?.Args ?? new string[0];
            SingleInstance instance = null;
            if (options?.IsSingleInstance == true)
            {
                var appId = typeof(TApp).Assembly.GetName().Name;
                instance = SingleInstance.TryAcquire(appId);
                if (instance == null)
                {
                    SingleInstance.SendArgs(appId, Args);
                    return 0;
                }
            }
            try
            {
                RenderOptions.ProcessRenderMode = options?.ProcessRenderMode ?? RenderMode.Default;
                AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                    OnException(new AppExceptionEventArgs(e.ExceptionObject as Exception));
                TaskScheduler.UnobservedTaskException += (s, e) =>
                {
                    var args = new AppExceptionEventArgs(e.Exception);
                    OnException(args);
                    if (args.Handled)
                    {
                        e.SetObserved();
                    }
                };

                App = new TApp();
                App.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                App.DispatcherUnhandledException += (s, e) =>
                {
                    var args = new AppExceptionEventArgs(e.Exception);
                    OnException(args);
                    e.Handled = args.Handled;
                };
                instance?.Listen(args => App.Dispatcher.BeginInvoke(new Action(() => NextInstance(args))));
                OnStartupConfiguration();
                App.Startup += async (s, e) => await StartAsync(options?.ShowStartupWindowBeforeMainWindow == true);
                return App.Run();
            }
            finally
            {
                instance?.Dispose();
            }
        }

        async Task StartAsync(bool showStartupWindow)
        {
            var startupWindow = showStartupWindow ? CreateStartupWindow() : null;
            startupWindow?.Show();
            try
            {
                // A loading handler that reports failure ends the program before any main window.
                if (!await StartupWindowLoadingHandler())
                {
                    App.Shutdown(1);
                    return;
                }
                var login = TryAutoLoginAsync();
                if (IsSyncInit)
                {
                    await login;
                }
                var mainWindow = CreateMainWindow();
                App.MainWindow = mainWindow;
                App.ShutdownMode = ShutdownMode.OnMainWindowClose;
                mainWindow.Show();
                mainWindow.Activate();
            }
            catch (Exception ex)
            {
                var args = new AppExceptionEventArgs(ex);
                OnException(args);
                if (!args.Handled || App.MainWindow == null || App.MainWindow == startupWindow)
                {
                    App.Shutdown(1);
                }
            }
            finally
            {
                startupWindow?.Close();
            }
        }

        void NextInstance(string[] args)
        {
            var e = new StartupNextAppInstanceEventArgs(args);
            OnStartupNextApp(e);
            var mainWindow = App.MainWindow;
            if (e.ActiveMainWindow && mainWindow != null)
            {
                mainWindow.Show();
                if (mainWindow.WindowState == WindowState.Minimized)
                {
                    mainWindow.WindowState = WindowState.Normal;
                }
                mainWindow.Activate();
            }
        }
    }
}
