/*
 * Code-behind for a confirm/cancel message window whose message, button captions, cancel-button
 * visibility and icon are dependency properties the markup can bind to. The constructors fill
 * those properties and replace null or blank input with defaults. Both button handlers lead into
 * Complete, which records the choice in Result. Complete then ends the window either through
 * DialogResult or through a plain Close, depending on UseDialogResult.
 */
using System.Windows;
namespace PDFConverter.Views.ToolView
{
    /// <summary>
    /// CommonMessageBoxWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CommonMessageBoxWindow : Window
    {
        /// <summary>
        /// Default captions, also used as the constructors' optional parameter values and as the
        /// dependency property defaults, so a window built with the parameterless constructor shows
        /// the same text.
        /// </summary>
        private const string DefaultConfirmButtonText = "确定";
        private const string DefaultCancelButtonText = "取消";
        private const bool DefaultShowCancelButton = true;

        /// <summary>
        /// Defaults to the Prompt icon when no icon type is given, as in the constructors without
        /// an iconType parameter.
        /// </summary>
        public static readonly DependencyProperty IconTypeProperty =
            DependencyProperty.Register(
                nameof(IconType),
                typeof(CommonMessageBoxIcon),
                typeof(CommonMessageBoxWindow),
                new PropertyMetadata(CommonMessageBoxIcon.Prompt));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(
                nameof(Message),
                typeof(string),
                typeof(CommonMessageBoxWindow),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ConfirmButtonTextProperty =
            DependencyProperty.Register(
                nameof(ConfirmButtonText),
                typeof(string),
                typeof(CommonMessageBoxWindow),
                new PropertyMetadata(DefaultConfirmButtonText));

        public static readonly DependencyProperty CancelButtonTextProperty =
            DependencyProperty.Register(
                nameof(CancelButtonText),
                typeof(string),
                typeof(CommonMessageBoxWindow),
                new PropertyMetadata(DefaultCancelButtonText));

        public static readonly DependencyProperty IsCancelButtonVisibleProperty =
            DependencyProperty.Register(
                nameof(IsCancelButtonVisible),
                typeof(bool),
                typeof(CommonMessageBoxWindow),
                new PropertyMetadata(DefaultShowCancelButton));

        /// <summary>
        /// Keep true only when the window is shown with ShowDialog, because WPF throws if
        /// DialogResult is set on a window opened with Show; modeless callers set this to false
        /// before showing it.
        /// </summary>
        internal bool UseDialogResult { get; set; } = true;

        public CommonMessageBoxWindow()
        {
            InitializeComponent();
        }

        public CommonMessageBoxWindow(
            string message,
            string confirmButtonText = DefaultConfirmButtonText,
            string cancelButtonText = DefaultCancelButtonText,
            bool showCancelButton = DefaultShowCancelButton)
            : this()
        {
            // Example: arguments (null, " ", null) yield an empty message, both default captions
            // and a visible cancel button, because null or whitespace captions fall back to the
            // defaults.
            Message = message ?? string.Empty;
            ConfirmButtonText = string.IsNullOrWhiteSpace(confirmButtonText)
                ? DefaultConfirmButtonText
                : confirmButtonText;
            CancelButtonText = string.IsNullOrWhiteSpace(cancelButtonText)
                ? DefaultCancelButtonText
                : cancelButtonText;
            IsCancelButtonVisible = showCancelButton;
        }

        public CommonMessageBoxWindow(
            string message,
            CommonMessageBoxIcon iconType,
            string confirmButtonText = DefaultConfirmButtonText,
            string cancelButtonText = DefaultCancelButtonText,
            bool showCancelButton = DefaultShowCancelButton)
            : this(message, confirmButtonText, cancelButtonText, showCancelButton)
        {
            // Runs after the chained constructor has applied the message and captions, and
            // overrides the Prompt default.
            IconType = iconType;
        }

        /// <summary>
        /// Null until a button is clicked; read it after the window closes, which works for both
        /// modal and modeless use.
        /// </summary>
        public bool? Result { get; private set; }

        public CommonMessageBoxIcon IconType
        {
            get => (CommonMessageBoxIcon)GetValue(IconTypeProperty);
            set => SetValue(IconTypeProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public string ConfirmButtonText
        {
            get => (string)GetValue(ConfirmButtonTextProperty);
            set => SetValue(ConfirmButtonTextProperty, value);
        }

        public string CancelButtonText
        {
            get => (string)GetValue(CancelButtonTextProperty);
            set => SetValue(CancelButtonTextProperty, value);
        }

        public bool IsCancelButtonVisible
        {
            get => (bool)GetValue(IsCancelButtonVisibleProperty);
            set => SetValue(IsCancelButtonVisibleProperty, value);
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            Complete(false);
        }

        private void OnConfirmButtonClick(object sender, RoutedEventArgs e)
        {
            Complete(true);
        }

        /// <summary>
        /// Result is set before the window is ended, so it is already available to Closing and
        /// Closed handlers.
        /// </summary>
        private void Complete(bool result)
        {
            Result = result;

            if (UseDialogResult)
            {
                // Setting DialogResult also closes the modal window and becomes the return value
                // of ShowDialog.
                DialogResult = result;
            }
            else
            {
                Close();
            }
        }
    }
}
