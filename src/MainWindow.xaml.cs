/*
 * Code-behind for the main window. The constructor sizes the window from the screen and DPI and,
 * when elevated, routes dropped files to view models chosen by the selected tab and convert type.
 * It then creates the tray icon and subscribes to messenger requests for the service windows. A
 * window-procedure hook turns WM_COPYDATA strings into account login, logout or refresh calls. A
 * normal close only hides the window to the tray; the process ends through the tray exit item or
 * `CloseForLanguageRefresh`, which share `trayIcon`, `_iContainer` and
 * `_isLanguageRefreshClosing`.
 */
using CommunityToolkit.Mvvm.Messaging;
using Torlavex.AppBase;
using Torlavex.Models.Statistic;
using PDFConverter.Enums;
using PDFConverter.Events;
using PDFConverter.Helper;
using PDFConverter.Helper.PDFHelp;
using PDFConverter.Helper.UACDropHelp;
using PDFConverter.MessengerArgs;
using PDFConverter.Utils;
using PDFConverter.ViewModels;
using PDFConverter.Views;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace PDFConverter
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// When true, OnClosing lets the close go through instead of cancelling it and hiding to
        /// the tray; only CloseForLanguageRefresh sets it.
        /// </summary>
        private bool _isLanguageRefreshClosing;

        /// <summary>
        /// Value of Main.SelectedIndex for the tab whose drops go straight to OtherConversions
        /// instead of through the ConvertType switch.
        /// </summary>
        private const int OtherCategoryIndex = 7;

        /// <summary>
        /// The flag must be set before Close, because OnClosing reads it to decide between a real
        /// close and hiding. Unregistering from the messenger and disposing the tray icon and its
        /// container come first, so this instance stops reacting to messages.
        /// </summary>
        internal void CloseForLanguageRefresh()
        {
            _isLanguageRefreshClosing = true;
            WeakReferenceMessenger.Default.UnregisterAll(this);
            trayIcon?.Dispose();
            _iContainer?.Dispose();
            Close();
        }
        #region 单击托盘

        /// <summary>
        /// Counts clicks on the window icon. Clicks one to six raise it to 6, and from the seventh
        /// click on (6 &gt; 5) the tooltip shows the platform name instead.
        /// </summary>
        private int IconClickNum = 0;
        private NotifyIcon trayIcon;
        System.ComponentModel.Container _iContainer;
        /// <summary>
        /// Last value passed to ChangeMenuText: true means the open item reads "show window", false
        /// "hide window".
        /// </summary>
        bool _menFlag = false;
        private MenuItem _openWindow;
        private MenuItem _closeApp;

        #region 程序的置顶相关
        /// <summary>
        /// 最大化最小化大小改变相关的
        /// </summary>
        private struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Field order follows the Win32 MINMAXINFO layout, which matters if the struct is
        /// marshalled from a message's lParam.
        /// </summary>
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        #endregion
        #region 托盘窗口

        /// <summary>
        /// 用户是否显示了 wx 客服窗口
        /// </summary>
        public bool IsShowWxServer { get; set; } = false;

        /// <summary>
        /// 用户登录了 1 VS 1 服务,并且测试版过期了
        /// </summary>
        public bool IsShowOneToOneServer { get; set; } = false;

        /// <summary>
        /// Order matters: the window is sized before anything else. The elevated drop hook is only
        /// registered here and attached later in SourceInitialized. Messenger handlers are weak
        /// registrations tied to this instance.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            InitializeSize();
            // When the process runs elevated, Windows blocks normal drag and drop from
            // non-elevated programs such as Explorer, so drops are taken from window messages
            // instead.
            if (Comm.IsAdministrators())
            {
                UACProcessFileDragAndDrop();
            }
            qh360User.Visibility = Visibility.Collapsed;
            InitToTaskWindow();
            ContentRendered += MainWindow_ContentRendered;
            // Each WxServerArgs message toggles the WeChat service window (open if not shown,
            // close if shown).
            WeakReferenceMessenger.Default.Register<WxServerArgs>(this, (sender, msg) =>
            {
                ShowWxServer();
            });
            WeakReferenceMessenger.Default.Register<OneToOneServerArgs>(this, (sender, msg) =>
            {
                ShowOneToOneServer();
            });
        }

        /// <summary>
        /// 托盘窗口
        /// </summary>
        private void InitToTaskWindow()
        {
            // The container owns the NotifyIcon, so disposing `_iContainer` also releases the
            // icon.
            _iContainer = new System.ComponentModel.Container();
            trayIcon = new NotifyIcon(_iContainer);
            //指定托盘图标
            System.Drawing.Icon appIcon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            trayIcon.Icon = appIcon;
            //鼠标放置于托盘图标上时显示的文字
            trayIcon.Visible = true;
            trayIcon.Text = ApplicationInformation.AppName;
            System.Windows.Forms.ContextMenu trayMenu = new System.Windows.Forms.ContextMenu();
            // Menu texts are read from LanguageHelper once here; after that only ChangeMenuText
            // swaps the open item's text.
            _openWindow = new MenuItem(LanguageHelper.GetValue("TrayShowWindow"));
            _closeApp = new MenuItem(LanguageHelper.GetValue("ConfirmExit"));
            _openWindow.Click += ShowMenuItem_Click;
            _closeApp.Click += ExitMenuItem_Click;
            trayMenu.MenuItems.Add(_openWindow);
            trayMenu.MenuItems.Add(_closeApp);
            //关联托盘控件
            trayIcon.ContextMenu = trayMenu;
            // MouseClick fires for any button, so a right click both shows the window and opens
            // the context menu.
            trayIcon.MouseClick += TrayIcon_MouseClick;

        }

        private void TrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowWindow();
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            var closeMes = new CloseMessageWindow()
            {
            };
            // Only an explicit true result continues; "No", or closing the dialog (null), keeps
            // the application running.
            bool? isExit = closeMes.ShowDialog();
            //弹出框选择“否”，阻止关闭
            if (isExit != true)
                return;

            try
            {
                // The decrypt folder is deleted on a best-effort basis; any error is swallowed so
                // that exiting is never blocked.
                if (System.IO.Directory.Exists(PDFPasswordHelp.DecryptFolder))
                {
                    System.IO.Directory.Delete(PDFPasswordHelp.DecryptFolder, true);
                }
            }
            catch
            {
            }
            BelviLixAnalysisManager.TrackCustomEventReport("UserCloseProgram", "托盘关闭程序", "", "", "");
            trayIcon.Dispose();
            //关闭窗口
            this.Close();
            Thread.Sleep(1000);
            System.Environment.Exit(0);
        }
        private void ShowMenuItem_Click(object sender, EventArgs e)
        {
            ShowWindow();
        }

        /// <summary>
        /// 显示 wx 客服窗口
        /// </summary>
        private async void ShowWxServer()
        {
            // The flag is set to true before the await, so a second message arriving while the
            // window is open takes the close branch. The awaited result then becomes the new flag
            // value.
            if (!IsShowWxServer)
            {
                this.IsShowWxServer = true;
                this.IsShowWxServer = await LimitToast.LimitToastHelp.ShowWXServerAsync();
            }
            else
                ViewModelLocator.Instance.WxServerViewModel.OnClose();
        }

        /// <summary>
        /// 显示 1V1 客服窗口
        /// </summary>
        private void ShowOneToOneServer()
        {
        }

        #endregion
        #region 程序的适应相关

        /// <summary>
        /// Upper limits, in WPF device-independent units, for the size computed by InitializeSize.
        /// </summary>
        private double MaxWidth = 1680;
        private double MaxHeight = 1050;

        /// <summary>
        /// Win32 message number that WndProc reacts to.
        /// </summary>
        public const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// 根据屏幕宽度和系统缩放动态调整窗体大小
        /// </summary>
        private void InitializeSize()
        {
            const double widthRatio = 0.85; //宽度比例
            const double heightRatio = 0.85; //高度比例
            double dpiWidthFactor = 1;//dpi宽度修正值
            double dpiHeightFactor = 1;//dpi高度修正值
                                       //获取获取系统DPI(样例获取系统DPI为100%，对应返回的值为96)
            WindowInteropHelper helper = new WindowInteropHelper(System.Windows.Application.Current.MainWindow);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(helper.Handle))
            {
                // Dividing by 96 turns the DPI into a scale factor, for example 144 DPI at 150%
                // gives 1.5. The screen bounds in pixels are divided by it to get WPF units.
                dpiWidthFactor = g.DpiX / 96;//96是100%时系统DPI的值
                dpiHeightFactor = g.DpiY / 96;//96是100%时系统DPI的值
            }

            // The screen used is the one containing the window's current Left/Top point.
            var rect = Screen.GetBounds(new System.Drawing.Point((int)Left, (int)Top));

            double height = rect.Height * heightRatio / dpiHeightFactor; //获取当前屏幕的高，并乘设置的比例
            double width = rect.Width * widthRatio / dpiWidthFactor;//获取当前屏幕的宽，并乘设置的比例
            // Each side is 85% of the screen, capped separately. Example: 1920×1080 at 150% gives
            // 1088×612, both under the caps; 2560×1440 at 100% gives 2176×1224, capped to
            // 1680×1050.
            if (MaxWidth < width)
                Width = MaxWidth;
            else
                Width = width;

            if (MaxHeight < height)
                Height = MaxHeight;
            else
                Height = height;
        }
        #endregion

        #region 测试管理员DragDrop
        /// <summary>
        /// Wires the elevated drop helper: the hook is attached once the window handle exists,
        /// removed on closing, and each drop is dispatched to the view model of the current tab.
        /// </summary>
        private void UACProcessFileDragAndDrop()
        {
            var elevatedFileDroper = new ElevatedFileDroper();/*1. DragDrop*/

            // 2. WindowsMessage Loop
            this.SourceInitialized += (sender, e) =>
            {
                var helper = new WindowInteropHelper(this);
                // The HwndSource can only be obtained after SourceInitialized, because the window
                // handle does not exist earlier.
                elevatedFileDroper.HwndSource = HwndSource.FromHwnd(helper.Handle);
                elevatedFileDroper.AddHook();
            };
            this.Closing += (sender, e) =>
            {
                // The hook is removed only if the window is not minimized when Closing fires.
                if (this.WindowState != WindowState.Minimized)
                {
                    elevatedFileDroper.RemoveHook();
                }
            };

            // 3. Merge DragDrop and WindowsMessage Loop
            elevatedFileDroper.DragDrop += (sender, e) =>
            {
                // Default type, kept when SelectedIndex matches none of the branches below.
                ConvertType tag = ConvertType.Word2PDF;
                // Tab 0 sends text-to-PDF drops straight to TxtToPdfViewModel and otherwise uses
                // its shown type. Tabs 1 and 2 use their view model's shown type, tabs 3 and 4 are
                // fixed to edit and preview, and tab 5 ignores drops.
                if (ViewModelLocator.Instance.Main.SelectedIndex == 0)
                {
                    var to = ViewModelLocator.Instance.ToPDFTaskViewModel.IsTxtToPdfSelected;
                    if (to)
                    {
                        ViewModelLocator.Instance.TxtToPdfViewModel.AddDroppedFiles(elevatedFileDroper.DropFilePaths);
                        return;
                    }
                    else
                    {
                        tag = ViewModelLocator.Instance.ToPDFTaskViewModel.ShowConvertType;
                    }
                }
                else if (ViewModelLocator.Instance.Main.SelectedIndex == 1)
                    tag = ViewModelLocator.Instance.PDFToTaskViewModel.ShowConvertType;
                else if (ViewModelLocator.Instance.Main.SelectedIndex == 2)
                    tag = ViewModelLocator.Instance.PDFAction.ShowConvertType;
                else if (ViewModelLocator.Instance.Main.SelectedIndex == 3)
                    tag = ConvertType.PDFEdit;
                else if (ViewModelLocator.Instance.Main.SelectedIndex == 4)
                    tag = ConvertType.PDFPreview;
                else if (ViewModelLocator.Instance.Main.SelectedIndex == 5)
                    return;
                else if (ViewModelLocator.Instance.Main.SelectedIndex == MainWindow.OtherCategoryIndex)
                {
                    ViewModelLocator.Instance.OtherConversions.AddDroppedFiles(elevatedFileDroper.DropFilePaths);
                    return;
                }

                // Maps the chosen type to the view model that receives the paths: PDF-to-X types
                // go to PDFToTaskViewModel, X-to-PDF types to ToPDFTaskViewModel, and each tool
                // type to its own view model.
                switch (tag)
                {
                    case ConvertType.PDF2Image:
                    case ConvertType.PDF2Word:
                    case ConvertType.PDF2Excel:
                    case ConvertType.PDF2PPT:
                    case ConvertType.PDF2TXT:
                        ViewModelLocator.Instance.PDFToTaskViewModel.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.Image2PDF:
                    case ConvertType.Word2PDF:
                    case ConvertType.Excel2PDF:
                    case ConvertType.PPT2PDF:
                    case ConvertType.TXT2PDF:
                    case ConvertType.OFD2PDF:
                    case ConvertType.CAD2PDF:
                    case ConvertType.CAJ2PDF:
                        ViewModelLocator.Instance.ToPDFTaskViewModel.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFSplit:
                        ViewModelLocator.Instance.PDFSplit.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFMerge:
                        ViewModelLocator.Instance.PDFMerge.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFPageEdit:
                        ViewModelLocator.Instance.PDFPageDelet.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFExportPage:
                        ViewModelLocator.Instance.PDFPageExport.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFEncrypt:
                        ViewModelLocator.Instance.PDFEncrypt.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFDecrypt:
                        ViewModelLocator.Instance.PDFDecrypt.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFAddWatermark:
                        ViewModelLocator.Instance.PDFAddWaterMark.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFPreview:
                        ViewModelLocator.Instance.PdfDocPreviewViewModel.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFImageExtraction:
                        ViewModelLocator.Instance.PdfImageExtractionVM.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFRotate:
                        ViewModelLocator.Instance.PdfRotationVM.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    case ConvertType.PDFEdit:
                        // The editor opens a single file, so only the first dropped path is used
                        // and any others are ignored.
                        ViewModelLocator.Instance.PDFEditorVM.OpenFile(elevatedFileDroper.DropFilePaths[0]);
                        break;
                    case ConvertType.PDFCompress:
                        ViewModelLocator.Instance.PDFCompressVM.UACDragDropAddFile(elevatedFileDroper.DropFilePaths);
                        break;
                    // Types without a case drop the files silently.
                    default:
                        break;
                }
            };
        }
        #endregion

        private void Icon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IconClickNum > 5)
            {
                // After the tooltip is set, the counter no longer increases.
                Icon_BD.ToolTip = AppManager.Current.AppInfo.Platform.ToString();
                return;
            }
            IconClickNum++;
        }

        private void HideWindow()
        {
            // The event is reported first, then the window is hidden and marked minimized;
            // ShowWindow checks that minimized state.
            BelviLixAnalysisManager.TrackCustomEventReport("UserCloseWindow", "最小化托盘", "", "", "");
            Hide();
            this.WindowState = WindowState.Minimized;
        }

        public void ShowWindow()
        {
            BelviLixAnalysisManager.TrackCustomEventReport("UserTrayActivator", "", "", "", "");
            // A minimized window is restored to Normal; otherwise Show is called. In both cases
            // Activate brings the window to the front.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                Show();
            }

            Activate();
        }
        private void ChangeMenuText(bool flag)
        {
            _menFlag = flag;
            // Passing true selects the "show window" text and false the "hide window" text.
            _openWindow.Text = LanguageHelper.GetValue(flag ? "TrayShowWindow" : "TrayHideWindow");
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (_isLanguageRefreshClosing)
            {
                base.OnClosing(e);
                return;
            }

            // Subscribers to AppClosingEvent can set Cancle to stop the close; in that case the
            // window stays as it is and is not hidden.
            var appClosingEvent = new AppClosingEvent();
            XEventBus<AppClosingEvent>.Global.TryFire(appClosingEvent);
            if (appClosingEvent.Cancle)
            {
                e.Cancel = true;
                return;
            }

            // Without that veto, the close is still cancelled and the window is hidden to the
            // tray, so the process keeps running.
            e.Cancel = true;
            HideWindow();
        }
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // Brings the window to the foreground once its content has first rendered.
            this.Activate();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                // Adds WndProc to the window's message hook so WM_COPYDATA sent by other processes
                // reaches this window.
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT Param);

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Only WM_COPYDATA is examined. The text payload is compared exactly against three
        /// commands, and the matching account call is started without being awaited. `handled`
        /// stays false, so WPF continues normal processing and the returned value is not used.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_COPYDATA:
                    COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                    switch (cds.lpData)
                    {
                        case "Login":
                            AccountManagerEx.TryAutoLoginAsync(AppManager.Current.Account);
                            break;
                        case "LoginOut":
                            AppManager.Current.Account.LogoutAsync();
                            break;
                        case "PurchaseVip":
                            AppManager.Current.Account.UpdateUserAsync();
                            break;
                    }
                    break;
            }

            return hwnd;
        }
        /// <summary>
        /// Layout follows Win32 COPYDATASTRUCT; lpData is marshalled as an ANSI string, so the
        /// sender must pass null-terminated text, and cbData is not checked here.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        #endregion
    }
}
