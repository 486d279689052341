/*
 * Provides a single borderless, transparent, topmost window that shows arbitrary content in the
 * bottom-right corner of the primary work area. The instance is created lazily on first access to
 * Instance. Show or ShowDialog sizes it to a FrameworkElement's explicit size, sets the content,
 * positions it and displays it. HideMethod clears the content and hides the window so it can be
 * shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace PDFConverter.Helper
{
    public sealed class UserSpriteWindow : Window
    {
        // 创建一个静态的私有变量保存实例
        private static readonly Lazy<UserSpriteWindow> Lazy = new Lazy<UserSpriteWindow>(() => new UserSpriteWindow());

        // 暴露一个公有属性来获取该实例
        public static UserSpriteWindow Instance
        {
            get
            {
                // Lazy<T> in its default mode builds the window once even if several threads ask
                // at the same time; as a WPF window, it belongs to the thread that first reads
                // Instance.
                return Lazy.Value;
            }
        }

        public bool IsShowWindow { get; set; } // 标识悬浮窗口是否正在显示内容

        // 添加一个新的属性来设置悬浮窗口的宽度和高度
        public double UserWidth { get; set; } = 100; // 设置悬浮窗口的宽度为100
        public double UserHeight { get; set; } = 100; // 设置悬浮窗口的高度为100

        private double screenWidth = SystemParameters.PrimaryScreenWidth; // 获取屏幕宽度
        private double screenHeight = SystemParameters.PrimaryScreenHeight; // 获取屏幕高度

        public FrameworkElement framework = null; // 存储当前显示的框架元素
        public delegate void clickDelegate(); // 定义一个委托类型，用于处理点击事件
        public clickDelegate ClickDelegate = null; // 存储点击事件的委托

        // 将构造函数设为私有
        private UserSpriteWindow()
        {
            InitializationWindow(); // 初始化窗口
        }

        /// <summary>
        /// 初始化悬浮窗口
        /// </summary>
        private void InitializationWindow()
        {            
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;

            // 设置悬浮窗口的位置和大小
            Width = UserWidth;
            // Width and Height start at UserWidth and UserHeight, 100 by 100, until Show or
            // ShowDialog resizes the window for its content.
            Height = UserHeight;
            Visibility = Visibility.Collapsed;
            // Style bits are changed in Loaded because the native window handle doesn't exist yet
            // while the constructor runs.
            Loaded += SpriteUser_Loaded;
        }

        /// <summary>
        /// 窗口加载完成后添加窗口样式
        /// </summary>
        private void SpriteUser_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            // Reads the current value at index -20, ORs in the tool-window bit and writes it back
            // at the same index, so bits already set are kept.
            int exstyle = (int)WindowHelper.GetWindowLong(wih.Handle, -20);
            exstyle |= 0x80; // WS_EX_TOOLWINDOW
            WindowHelper.SetWindowLong(wih.Handle, -20, (IntPtr)exstyle);
        }

        /// <summary>
        /// 非模态 打开悬浮窗口
        /// </summary>
        public UserSpriteWindow Show(object content, double _left = 50, double _top = 50)
        {
            // The constructor is private and only Lazy calls it, so this and Instance are the same
            // window.
            Instance.IsShowWindow = true;

            // 根据内容更新窗口的宽度和高度
            if (content is FrameworkElement element)
            {
                // Only FrameworkElement content resizes the window; other content keeps the
                // previous size.
                Width = element.Width;
                Height = element.Height;
                framework = element;
            }

            Instance.Content = content; // 设置悬浮窗口的内容

            // 将窗口定位到主显示器的最下方和最右侧
            SetWindowPositionToBottomRight();

            // Calls the parameterless Window.Show, not this overload, so there is no recursion.
            Instance.Show(); // 显示悬浮窗口
            return Instance; // 返回实例
        }

        /// <summary>
        /// 模态 打开悬浮窗口
        /// </summary>
        public UserSpriteWindow ShowDialog(object content, double _left = 50, double _top = 50)
        {
            Instance.IsShowWindow = true;

            // 根据内容更新窗口的宽度和高度
            if (content is FrameworkElement element)
            {
                Width = element.Width;
                Height = element.Height;
                framework = element;
            }
            Instance.Content = content; // 设置悬浮窗口的内容

            // 将窗口定位到主显示器的最下方和最右侧
            SetWindowPositionToBottomRight();

            // The parameterless Window.ShowDialog blocks here, so this method returns only after
            // the modal loop ends.
            Instance.ShowDialog(); // 显示悬浮窗口
            return Instance; // 返回实例
        }

        /// <summary>
        /// 将窗口定位到主显示器的最下方和最右侧
        /// </summary>
        private void SetWindowPositionToBottomRight()
        {
            // 获取主显示器的工作区域（不包括任务栏）
            Rect workArea = SystemParameters.WorkArea;

            // 将窗口定位到最右下角
            Left = workArea.Right - Width;
            // For a 1920 by 1040 work area and a 300 by 200 window, Left is 1620 and Top is 840,
            // placing the window just above the taskbar area.
            Top = workArea.Bottom - Height;
        }

        public void HideMethod()
        {
            Instance.IsShowWindow = false; // 标识悬浮窗口已隐藏
            Instance.Content = null; // 清空悬浮窗口的内容
            // Hide rather than Close keeps the window reusable, since a closed WPF Window can't be
            // shown again.
            Instance.Hide(); // 隐藏悬浮窗口
        }
    }
}
