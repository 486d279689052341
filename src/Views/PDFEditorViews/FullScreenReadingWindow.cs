/*
 * Shows a PDF full screen over a separate copy of the editor's document, wrapped in a new view
 * model set to hand mode and fit-width. The window closes when an exit-slideshow message arrives.
 * Once it has loaded, the window is sized to its monitor and scrolled to the source page. On close
 * it records the scroll position as fractions of the content extent, disposes the copy and drops
 * its message subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using CommunityToolkit.Mvvm.Messaging;

namespace PDFConverter.Views.PDFEditorViews;

public partial class FullScreenReadingWindow : System.Windows.Window
{

    /// <summary>
    /// Owned by this window. It is set only when the source view model has a document and is
    /// released in the Closed handler.
    /// </summary>
    private PDFConverter.ViewModels.PDFDoc.PdfDocumentEditorViewModel? newViewModel;
    private int pageIndex;

    /// <summary>
    /// 96 DPI is the WPF baseline, where one device-independent unit equals one pixel, so a monitor
    /// at 144 DPI gives a scale of 144 / 96 = 1.5.
    /// </summary>
    private const double DpiPercent = 96.0;


    public double HorizontalOffset { get; private set; }

    public double VerticalOffset { get; private set; }

    public FullScreenReadingWindow(PDFConverter.ViewModels.PDFDoc.PdfDocumentEditorViewModel viewModel)
    {
        this.InitializeComponent();
        this.Owner = System.Windows.Application.Current.MainWindow;
        this.Loaded += FullScreenReadingWindow_Loaded;
        this.Closed += FullScreenReadingWindow_Closed;
        if (viewModel?.Document != null)
        {
            pageIndex = viewModel.PageIndex;
            HorizontalOffset = viewModel.HorizontalOffsetPercentage;
            VerticalOffset = viewModel.VerticalOffsetPercentage;

            System.IO.MemoryStream? ms = new System.IO.MemoryStream();
            PDFConverter.Pdf.Net.PdfDocument? document = null;
            try
            {
                // Saving to a memory stream and loading it back gives this window a separate
                // document object, so full-screen reading does not act on the editor's own
                // instance.
                viewModel.Document.Save(ms, PDFConverter.Pdf.Enums.SaveFlags.Remove | PDFConverter.Pdf.Enums.SaveFlags.Incremental | PDFConverter.Pdf.Enums.SaveFlags.NoIncremental, 0);
                document = PDFConverter.Pdf.Net.PdfDocument.Load(ms, new PDFConverter.Pdf.Net.PdfForms());
            }
            catch
            {
                // On failure, the stream and any partly loaded document are released before the
                // exception is rethrown to the caller.
                ms.Dispose();
                document?.Dispose();
                throw;
            }

            newViewModel = new PDFConverter.ViewModels.PDFDoc.PdfDocumentEditorViewModel
            {
                Document = document,
                EditModeEx = PDFConverter.ViewModels.PDFDoc.EditModeEx.Hand,
                PageCount = viewModel.PageCount,
                PdfFilePath = viewModel.PdfFilePath,
                IsFullScreenMode = true,
                ViewMode = viewModel.ViewMode,
                SizeMode = PDFConverter.Pdf.Wpf.SizeModes.FitWidth,
                IsContinuousPdfPage = false,
                Zoom = 100
            };
            this.DataContext = newViewModel;

            // The exit-slideshow message closes this window whoever sends it; the registration is
            // removed in the Closed handler.
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<PDFConverter.MessengerArgs.ExitSlideshowArgs>(this, (o, args) =>
            {
                this.Close();
            });
        }
    }

    private void FullScreenReadingWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // Size and position are set only after load because the window handle, which is needed to
        // find the monitor, exists by then.
        System.Windows.Rect screen = GetScreenSize(this);
        this.Width = screen.Width;
        this.Height = screen.Height;
        this.Left = screen.Left;
        this.Top = screen.Top;
        this.pdfEditor1.UpdateDocLayout();
        // The load command receives the editor control first. After that, the source page index,
        // raised by one, is pushed through PageIndexWithScroll to scroll to that page.
        if (newViewModel != null)
        {
            newViewModel.LoadedCommand.Execute(this.pdfEditor1);
        }

        (this.DataContext as PDFConverter.ViewModels.PDFDoc.PdfDocumentEditorViewModel)!.PageIndexWithScroll = pageIndex + 1;
    }

    private System.Windows.Rect GetScreenSize(System.Windows.Window window)
    {
        // The window handle picks the monitor the window is on, so with several monitors the
        // window fills that one rather than the primary.
        IntPtr handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(handle);

        double screenHeight = 0;
        double screenWidth = 0;
        double screenLeft = 0;
        double screenTop = 0;

        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(handle))
        {
            // 获取显示器DPI
            double ScaleWidth = g.DpiX / DpiPercent;
            double ScaleHeight = g.DpiY / DpiPercent;
            screenHeight = screen.Bounds.Height;
            screenWidth = screen.Bounds.Width;
            screenLeft = screen.Bounds.Left;
            screenTop = screen.Bounds.Top;
        }
        // The rectangle covers the monitor's full bounds, taskbar area included.
        return new System.Windows.Rect(screenLeft, screenTop, screenWidth, screenHeight);
    }

    private void FullScreenReadingWindow_Closed(object? sender, EventArgs e)
    {
        if (newViewModel != null)
        {
            // Scroll offsets are stored as ratios of the extent: for example, a vertical offset of
            // 1500 over an extent of 6000 is stored as 0.25. They are read before the view model
            // is disposed.
            VerticalOffset = pdfEditor1.VerticalOffset / pdfEditor1.ExtentHeight;
            HorizontalOffset = pdfEditor1.HorizontalOffset / pdfEditor1.ExtentWidth;
            newViewModel.Dispose();
            newViewModel = null;
            this.DataContext = null;

            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.UnregisterAll(this);
            GC.Collect();
        }
    }

    private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Compiles and caches, once per TIn/TOut pair, a function that creates a TOut and copies each
    /// writable TOut property from the TIn property with the same name. For example, a writable
    /// Name compiles to p =&gt; new TOut { Name = p.Name }. TOut needs a public parameterless
    /// constructor. If TIn lacks one of those properties, the build throws, which shows up as a
    /// TypeInitializationException on first use.
    /// </summary>
    public static class TransExp<TIn, TOut>
    {
        private static readonly Func<TIn, TOut> cache = GetFunc();
        private static Func<TIn, TOut> GetFunc()
        {
            System.Linq.Expressions.ParameterExpression parameterExpression = System.Linq.Expressions.Expression.Parameter(typeof(TIn), "p");
            List<System.Linq.Expressions.MemberBinding> memberBindingList = new List<System.Linq.Expressions.MemberBinding>();
            foreach (System.Reflection.PropertyInfo item in typeof(TOut).GetProperties())
            {
                if (!item.CanWrite)
                    continue;

                System.Linq.Expressions.MemberExpression property = System.Linq.Expressions.Expression.Property(parameterExpression, typeof(TIn).GetProperty(item.Name));
                System.Linq.Expressions.MemberBinding memberBinding = System.Linq.Expressions.Expression.Bind(item, property);
                memberBindingList.Add(memberBinding);
            }
            // body转换的
            System.Linq.Expressions.MemberInitExpression memberInitExpression = System.Linq.Expressions.Expression.MemberInit(System.Linq.Expressions.Expression.New(typeof(TOut)), memberBindingList.ToArray());

            System.Linq.Expressions.Expression<Func<TIn, TOut>> lambda = System.Linq.Expressions.Expression.Lambda<Func<TIn, TOut>>(memberInitExpression, new ParameterExpression[] { parameterExpression });
            return lambda.Compile();
        }
        public static TOut Trans(TIn tIn)
        {
            return cache(tIn);
        }
    }

    private void MainWindows_Keydown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.KeyStates == System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.Escape))
        {
            this.Close();
        }
    }
}
