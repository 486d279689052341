/*
 * Drives an animated reward popup: ShowReward fades in the backdrop and grows the card from
 * EntranceScale. A claim click runs EnvelopeSwellingCommand and waits for the amount roll to
 * finish. BeginClaim then moves and shrinks the card toward TargetElement while the backdrop and
 * content fade out. The AutoClaim timer goes straight to BeginClaim without waiting for a roll.
 * The fade that ends later finishes in CompleteClaim or Reset, and CompleteClaim resets the
 * visuals before it runs ClaimCompletedCommand, ClaimCommand and ClaimCompleted. Four private
 * flags keep these phases apart, and change callbacks copy the content and button properties into
 * Effective* properties so that one value is exposed for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PDFConverter.Views.ToolView
{
    /// <summary>
    /// 优惠红包领取弹窗。
    /// 布局、文案、按钮文本和动画参数都通过依赖属性暴露，调用方可以按原项目样式直接替换默认内容。
    /// </summary>
    public partial class RewardClaimOverlay : UserControl
    {
        /// <summary>
        /// Default animation lengths in milliseconds that seed the matching dependency properties;
        /// CreateAnimation raises any duration under 120 ms to 120 ms, so these values are used
        /// unless a caller sets another.
        /// </summary>
        private const int DefaultEntranceMilliseconds = 360;
        private const int DefaultFlightMilliseconds = 780;
        private const int DefaultFadeMilliseconds = 260;
        private const int DefaultBackgroundAnimationMilliseconds = 260;
        /// <summary>
        /// Default wait before the auto-claim timer calls BeginClaim; it is read only when
        /// AutoClaim is true at the moment ShowReward runs.
        /// </summary>
        private const int DefaultAutoClaimDelayMilliseconds = 3000;
        /// <summary>
        /// Placeholder that ResetRollingAmountText writes into RollingAmountText on every show,
        /// before the real amount replaces it.
        /// </summary>
        private const string DefaultRollingAmountText = "??";
        /// <summary>
        /// Default card size in device-independent pixels, used as the CardWidth and CardHeight
        /// metadata defaults.
        /// </summary>
        private const double DefaultCardWidth = 910d;
        private const double DefaultCardHeight = 600d;

        /// <summary>
        /// Scale the card starts from on entry and is parked at by Reset; ShowReward animates it up
        /// to 1.
        /// </summary>
        private const double DefaultEntranceScale = 0.72d;
        /// <summary>
        /// Scale the card shrinks to during the flight, so a 910-wide card ends about 146 wide (910
        /// × 0.16).
        /// </summary>
        private const double DefaultFinalScale = 0.16d;
        /// <summary>
        /// The card's own opacity animation stops at this value rather than at zero; the
        /// RewardLayer fade that BeginClaim starts, and the Reset at completion, take it the rest
        /// of the way.
        /// </summary>
        private const double DefaultCardFinalOpacity = 0.58d;
        /// <summary>
        /// Sentinel given to EffectiveRewardContent when RewardContent is null, so that
        /// EffectiveRewardContent is not null while the default template is in use; it carries no
        /// data.
        /// </summary>
        private static readonly object DefaultRewardContent = new object();

        /// <summary>
        /// Setting IsOpen from outside calls ShowReward or HideReward through OnIsOpenChanged; the
        /// control's own writes go through SetIsOpenSilently so they only mirror the state.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(RewardClaimOverlay), new PropertyMetadata(false, OnIsOpenChanged));

        public static readonly DependencyProperty AutoClaimProperty =
            DependencyProperty.Register(nameof(AutoClaim), typeof(bool), typeof(RewardClaimOverlay), new PropertyMetadata(false));

        /// <summary>
        /// Negative delays are clamped to zero when the timer is built, which makes the claim start
        /// on the timer's first tick.
        /// </summary>
        public static readonly DependencyProperty AutoClaimDelayMillisecondsProperty =
            DependencyProperty.Register(nameof(AutoClaimDelayMilliseconds), typeof(int), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultAutoClaimDelayMilliseconds));

        /// <summary>
        /// The default brush lives in the property metadata, so every overlay that sets no brush of
        /// its own shares that single instance.
        /// </summary>
        public static readonly DependencyProperty OverlayBrushProperty =
            DependencyProperty.Register(nameof(OverlayBrush), typeof(Brush), typeof(RewardClaimOverlay),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(102, 0, 0, 0))));

        public static readonly DependencyProperty CardWidthProperty =
            DependencyProperty.Register(nameof(CardWidth), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultCardWidth));

        public static readonly DependencyProperty CardHeightProperty =
            DependencyProperty.Register(nameof(CardHeight), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultCardHeight));

        /// <summary>
        /// The null default is replaced in the constructor by SetDefaultBrushes, which gives each
        /// instance its own gradient.
        /// </summary>
        public static readonly DependencyProperty CardBackgroundProperty =
            DependencyProperty.Register(nameof(CardBackground), typeof(Brush), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty CardCornerRadiusProperty =
            DependencyProperty.Register(nameof(CardCornerRadius), typeof(CornerRadius), typeof(RewardClaimOverlay), new PropertyMetadata(new CornerRadius(22d)));

        public static readonly DependencyProperty ClipCardContentProperty =
            DependencyProperty.Register(nameof(ClipCardContent), typeof(bool), typeof(RewardClaimOverlay), new PropertyMetadata(true));

        /// <summary>
        /// RewardContent and RewardContentTemplate both call OnRewardContentChanged, so a change to
        /// either one recomputes both Effective* properties together.
        /// </summary>
        public static readonly DependencyProperty RewardContentProperty =
            DependencyProperty.Register(nameof(RewardContent), typeof(object), typeof(RewardClaimOverlay), new PropertyMetadata(null, OnRewardContentChanged));

        public static readonly DependencyProperty RewardContentTemplateProperty =
            DependencyProperty.Register(nameof(RewardContentTemplate), typeof(DataTemplate), typeof(RewardClaimOverlay), new PropertyMetadata(null, OnRewardContentChanged));

        /// <summary>
        /// Computed by RefreshEffectiveRewardContent; a value written here directly lasts only
        /// until RewardContent or RewardContentTemplate next changes.
        /// </summary>
        public static readonly DependencyProperty EffectiveRewardContentProperty =
            DependencyProperty.Register(nameof(EffectiveRewardContent), typeof(object), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty EffectiveRewardContentTemplateProperty =
            DependencyProperty.Register(nameof(EffectiveRewardContentTemplate), typeof(DataTemplate), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        /// <summary>
        /// When this is null, GetFlightOffset returns a zero offset and the card shrinks and fades
        /// where it stands.
        /// </summary>
        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.Register(nameof(TargetElement), typeof(FrameworkElement), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        /// <summary>
        /// Fractions of the target's ActualWidth and ActualHeight that place the landing point
        /// inside it; 0.06 and 0.5 on a 200×60 target give the point (12, 30).
        /// </summary>
        public static readonly DependencyProperty TargetHorizontalRatioProperty =
            DependencyProperty.Register(nameof(TargetHorizontalRatio), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(0.06d));

        public static readonly DependencyProperty TargetVerticalRatioProperty =
            DependencyProperty.Register(nameof(TargetVerticalRatio), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(0.5d));

        public static readonly DependencyProperty EntranceMillisecondsProperty =
            DependencyProperty.Register(nameof(EntranceMilliseconds), typeof(int), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultEntranceMilliseconds));

        public static readonly DependencyProperty FlightMillisecondsProperty =
            DependencyProperty.Register(nameof(FlightMilliseconds), typeof(int), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultFlightMilliseconds));

        public static readonly DependencyProperty FadeMillisecondsProperty =
            DependencyProperty.Register(nameof(FadeMilliseconds), typeof(int), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultFadeMilliseconds));

        public static readonly DependencyProperty BackgroundAnimationMillisecondsProperty =
            DependencyProperty.Register(nameof(BackgroundAnimationMilliseconds), typeof(int), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultBackgroundAnimationMilliseconds));

        /// <summary>
        /// Read both when ShowReward starts the entrance and when Reset parks the card, so the
        /// hidden card waits at this scale.
        /// </summary>
        public static readonly DependencyProperty EntranceScaleProperty =
            DependencyProperty.Register(nameof(EntranceScale), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultEntranceScale));

        public static readonly DependencyProperty FinalScaleProperty =
            DependencyProperty.Register(nameof(FinalScale), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultFinalScale));

        public static readonly DependencyProperty CardFinalOpacityProperty =
            DependencyProperty.Register(nameof(CardFinalOpacity), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(DefaultCardFinalOpacity));

        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register(nameof(TitleText), typeof(string), typeof(RewardClaimOverlay), new PropertyMetadata("恭喜获得"));

        public static readonly DependencyProperty SubtitleTextProperty =
            DependencyProperty.Register(nameof(SubtitleText), typeof(string), typeof(RewardClaimOverlay), new PropertyMetadata("优惠红包"));

        /// <summary>
        /// Changes have an effect only while a claim click is waiting for the amount roll; see
        /// OnAmountTextChanged.
        /// </summary>
        public static readonly DependencyProperty AmountTextProperty =
            DependencyProperty.Register(nameof(AmountText), typeof(string), typeof(RewardClaimOverlay), new PropertyMetadata(string.Empty, OnAmountTextChanged));

        /// <summary>
        /// Written by ResetRollingAmountText and OnAmountTextChanged through SetCurrentValue, so a
        /// binding placed on it is kept.
        /// </summary>
        public static readonly DependencyProperty RollingAmountTextProperty =
            DependencyProperty.Register(nameof(RollingAmountText), typeof(string), typeof(RewardClaimOverlay), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsRollingAmountAnimationEnabledProperty =
            DependencyProperty.Register(nameof(IsRollingAmountAnimationEnabled), typeof(bool), typeof(RewardClaimOverlay), new PropertyMetadata(true));

        /// <summary>
        /// ButtonText and ClaimButtonContent both refresh EffectiveClaimButtonContent, and
        /// ClaimButtonContent wins whenever it is non-null.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(RewardClaimOverlay), new PropertyMetadata("立即领取", OnClaimButtonContentChanged));

        public static readonly DependencyProperty ClaimButtonContentProperty =
            DependencyProperty.Register(nameof(ClaimButtonContent), typeof(object), typeof(RewardClaimOverlay), new PropertyMetadata(null, OnClaimButtonContentChanged));

        /// <summary>
        /// Has no change callback and is not merged into any Effective* property.
        /// </summary>
        public static readonly DependencyProperty ClaimButtonContentTemplateProperty =
            DependencyProperty.Register(nameof(ClaimButtonContentTemplate), typeof(DataTemplate), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        /// <summary>
        /// Computed by RefreshEffectiveClaimButtonContent as ClaimButtonContent ?? ButtonText.
        /// </summary>
        public static readonly DependencyProperty EffectiveClaimButtonContentProperty =
            DependencyProperty.Register(nameof(EffectiveClaimButtonContent), typeof(object), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty ClaimButtonBackgroundProperty =
            DependencyProperty.Register(nameof(ClaimButtonBackground), typeof(Brush), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty ClaimButtonForegroundProperty =
            DependencyProperty.Register(nameof(ClaimButtonForeground), typeof(Brush), typeof(RewardClaimOverlay),
                new PropertyMetadata(new SolidColorBrush(Color.FromRgb(158, 17, 32))));

        public static readonly DependencyProperty ClaimButtonWidthProperty =
            DependencyProperty.Register(nameof(ClaimButtonWidth), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(150d));

        public static readonly DependencyProperty ClaimButtonHeightProperty =
            DependencyProperty.Register(nameof(ClaimButtonHeight), typeof(double), typeof(RewardClaimOverlay), new PropertyMetadata(40d));

        public static readonly DependencyProperty ClaimButtonCornerRadiusProperty =
            DependencyProperty.Register(nameof(ClaimButtonCornerRadius), typeof(CornerRadius), typeof(RewardClaimOverlay), new PropertyMetadata(new CornerRadius(20d)));

        public static readonly DependencyProperty ClaimButtonMarginProperty =
            DependencyProperty.Register(nameof(ClaimButtonMargin), typeof(Thickness), typeof(RewardClaimOverlay), new PropertyMetadata(new Thickness(0d, 0d, 0d, 25d)));

        public static readonly DependencyProperty ShowClaimButtonProperty =
            DependencyProperty.Register(nameof(ShowClaimButton), typeof(bool), typeof(RewardClaimOverlay), new PropertyMetadata(true));

        /// <summary>
        /// ClaimCommand is checked with CanExecute before the flight begins and executed after it
        /// ends, in CompleteClaim, following ClaimCompletedCommand.
        /// </summary>
        public static readonly DependencyProperty ClaimCommandProperty =
            DependencyProperty.Register(nameof(ClaimCommand), typeof(ICommand), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty ClaimCommandParameterProperty =
            DependencyProperty.Register(nameof(ClaimCommandParameter), typeof(object), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        /// <summary>
        /// Executed just before ClaimStarted is raised; if its CanExecute is false, BeginClaim
        /// stops before anything moves.
        /// </summary>
        public static readonly DependencyProperty ClaimStartedCommandProperty =
            DependencyProperty.Register(nameof(ClaimStartedCommand), typeof(ICommand), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty ClaimStartedCommandParameterProperty =
            DependencyProperty.Register(nameof(ClaimStartedCommandParameter), typeof(object), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        /// <summary>
        /// Executed first in CompleteClaim, after the overlay has already been reset to hidden.
        /// </summary>
        public static readonly DependencyProperty ClaimCompletedCommandProperty =
            DependencyProperty.Register(nameof(ClaimCompletedCommand), typeof(ICommand), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        public static readonly DependencyProperty ClaimCompletedCommandParameterProperty =
            DependencyProperty.Register(nameof(ClaimCompletedCommandParameter), typeof(object), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        /// <summary>
        /// ClaimButton_Click executes it with a null parameter, since it has no parameter property;
        /// if its CanExecute is false, the click does nothing.
        /// </summary>
        public static readonly DependencyProperty EnvelopeSwellingCommandProperty =
            DependencyProperty.Register(nameof(EnvelopeSwellingCommand), typeof(ICommand), typeof(RewardClaimOverlay), new PropertyMetadata(null));

        /// <summary>
        /// True from the start of BeginClaim until Reset; while it is set, ShowReward, a second
        /// BeginClaim and button clicks are ignored.
        /// </summary>
        private bool _isClaiming;
        /// <summary>
        /// True between a claim click and the end of the amount roll; it lets
        /// AmountRollingText_AnimationCompleted continue to BeginClaim and lets OnAmountTextChanged
        /// forward new amounts.
        /// </summary>
        private bool _isWaitingForAmountRoll;
        /// <summary>
        /// Makes CompleteClaim act once per show; only ShowReward clears it, and Reset leaves it as
        /// it is.
        /// </summary>
        private bool _isClaimCompletionRaised;
        /// <summary>
        /// Set only inside SetIsOpenSilently, so that OnIsOpenChanged ignores the control's own
        /// IsOpen writes.
        /// </summary>
        private bool _suppressIsOpenChanged;
        /// <summary>
        /// Non-null only while an auto-claim countdown is pending; StopAutoClaimTimer stops it,
        /// unhooks it and drops it.
        /// </summary>
        private DispatcherTimer _autoClaimTimer;

        /// <summary>
        /// 创建默认红包弹窗。
        /// 默认文案、金额和按钮颜色由控件自身提供，保持与当前项目一致。
        /// </summary>
        public RewardClaimOverlay()
        {
            // Runs first so the named elements and the control's resources are loaded before
            // RefreshEffectiveRewardContent looks up a template with TryFindResource.
            InitializeComponent();
            // Default brushes are set here rather than in metadata so that each instance gets its
            // own gradient; SetCurrentValue leaves a later local value or binding free to replace
            // them.
            SetDefaultBrushes();
            // Both Effective* properties are computed once here, because their change callbacks
            // fire only on later changes.
            RefreshEffectiveRewardContent();
            RefreshEffectiveClaimButtonContent();
        }

        /// <summary>
        /// 领取动画完成后触发。
        /// </summary>
        public event EventHandler ClaimCompleted;

        /// <summary>
        /// 用户点击领取按钮、动画开始飞向入口时触发。
        /// </summary>
        public event EventHandler ClaimStarted;

        /// <summary>
        /// 仍可通过 IsOpen 驱动弹窗显示或隐藏；推荐使用 Show/HideReward 明确动画行为。
        /// </summary>
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// 是否在弹窗显示后自动触发领取。
        /// </summary>
        public bool AutoClaim
        {
            get => (bool)GetValue(AutoClaimProperty);
            set => SetValue(AutoClaimProperty, value);
        }

        /// <summary>
        /// 自动领取等待时长，单位毫秒。
        /// </summary>
        public int AutoClaimDelayMilliseconds
        {
            get => (int)GetValue(AutoClaimDelayMillisecondsProperty);
            set => SetValue(AutoClaimDelayMillisecondsProperty, value);
        }

        /// <summary>
        /// 弹窗遮罩背景刷，默认透明度 40%。
        /// </summary>
        public Brush OverlayBrush
        {
            get => (Brush)GetValue(OverlayBrushProperty);
            set => SetValue(OverlayBrushProperty, value);
        }

        /// <summary>
        /// 红包卡片宽度。
        /// </summary>
        public double CardWidth
        {
            get => (double)GetValue(CardWidthProperty);
            set => SetValue(CardWidthProperty, value);
        }

        /// <summary>
        /// 红包卡片高度。
        /// </summary>
        public double CardHeight
        {
            get => (double)GetValue(CardHeightProperty);
            set => SetValue(CardHeightProperty, value);
        }

        /// <summary>
        /// 红包卡片背景；默认使用原项目中的半透明黑色纵向渐变。
        /// </summary>
        public Brush CardBackground
        {
            get => (Brush)GetValue(CardBackgroundProperty);
            set => SetValue(CardBackgroundProperty, value);
        }

        /// <summary>
        /// 红包卡片圆角。
        /// </summary>
        public CornerRadius CardCornerRadius
        {
            get => (CornerRadius)GetValue(CardCornerRadiusProperty);
            set => SetValue(CardCornerRadiusProperty, value);
        }

        /// <summary>
        /// 是否裁剪卡片内容，避免红包图案溢出圆角。
        /// </summary>
        public bool ClipCardContent
        {
            get => (bool)GetValue(ClipCardContentProperty);
            set => SetValue(ClipCardContentProperty, value);
        }

        /// <summary>
        /// 自定义红包卡片内容。
        /// 为空时显示默认红包内容；需要替换视频、图片或轮播卡片时可直接传入。
        /// </summary>
        public object RewardContent
        {
            get => GetValue(RewardContentProperty);
            set => SetValue(RewardContentProperty, value);
        }

        /// <summary>
        /// 自定义红包卡片内容模板。
        /// RewardContent 使用具体类型时通常不需要显式设置。
        /// </summary>
        public DataTemplate RewardContentTemplate
        {
            get => (DataTemplate)GetValue(RewardContentTemplateProperty);
            set => SetValue(RewardContentTemplateProperty, value);
        }

        /// <summary>
        /// 实际显示在红包卡片中的内容，来自 RewardContent 或默认内容。
        /// </summary>
        public object EffectiveRewardContent
        {
            get => GetValue(EffectiveRewardContentProperty);
            set => SetValue(EffectiveRewardContentProperty, value);
        }

        /// <summary>
        /// 实际显示内容的模板，来自 RewardContentTemplate，或未设置自定义内容时查找默认模板资源。
        /// </summary>
        public DataTemplate EffectiveRewardContentTemplate
        {
            get => (DataTemplate)GetValue(EffectiveRewardContentTemplateProperty);
            set => SetValue(EffectiveRewardContentTemplateProperty, value);
        }

        /// <summary>
        /// 红包飞向的目标元素。
        /// 一般传入悬浮按钮视觉块，比传外层容器更符合动效视觉。
        /// </summary>
        public FrameworkElement TargetElement
        {
            get => (FrameworkElement)GetValue(TargetElementProperty);
            set => SetValue(TargetElementProperty, value);
        }

        /// <summary>
        /// 目标元素内部横向落点比例，默认贴近左侧图标中心。
        /// </summary>
        public double TargetHorizontalRatio
        {
            get => (double)GetValue(TargetHorizontalRatioProperty);
            set => SetValue(TargetHorizontalRatioProperty, value);
        }

        /// <summary>
        /// 目标元素内部纵向落点比例。
        /// </summary>
        public double TargetVerticalRatio
        {
            get => (double)GetValue(TargetVerticalRatioProperty);
            set => SetValue(TargetVerticalRatioProperty, value);
        }

        /// <summary>
        /// 入场动画时长。
        /// </summary>
        public int EntranceMilliseconds
        {
            get => (int)GetValue(EntranceMillisecondsProperty);
            set => SetValue(EntranceMillisecondsProperty, value);
        }

        /// <summary>
        /// 飞向目标的动画时长。
        /// </summary>
        public int FlightMilliseconds
        {
            get => (int)GetValue(FlightMillisecondsProperty);
            set => SetValue(FlightMillisecondsProperty, value);
        }

        /// <summary>
        /// 内容淡出动画时长。
        /// </summary>
        public int FadeMilliseconds
        {
            get => (int)GetValue(FadeMillisecondsProperty);
            set => SetValue(FadeMillisecondsProperty, value);
        }

        /// <summary>
        /// 背景遮罩淡入淡出时长。
        /// </summary>
        public int BackgroundAnimationMilliseconds
        {
            get => (int)GetValue(BackgroundAnimationMillisecondsProperty);
            set => SetValue(BackgroundAnimationMillisecondsProperty, value);
        }

        /// <summary>
        /// 入场动画起始缩放比例。默认 0.72，配合 BackEase 得到轻微的回弹展开效果。
        /// </summary>
        public double EntranceScale
        {
            get => (double)GetValue(EntranceScaleProperty);
            set => SetValue(EntranceScaleProperty, value);
        }

        /// <summary>
        /// 飞向目标时的最终缩放比例。
        /// </summary>
        public double FinalScale
        {
            get => (double)GetValue(FinalScaleProperty);
            set => SetValue(FinalScaleProperty, value);
        }

        /// <summary>
        /// 飞向目标时的最终卡片不透明度。
        /// 保留停留卡片视觉可让用户感知“被领取”，完成后 RewardLayer 再统一收口。
        /// </summary>
        public double CardFinalOpacity
        {
            get => (double)GetValue(CardFinalOpacityProperty);
            set => SetValue(CardFinalOpacityProperty, value);
        }

        /// <summary>
        /// 标题文案，默认为“恭喜获得”。
        /// </summary>
        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        /// <summary>
        /// 副标题文案，默认为“优惠红包”。
        /// </summary>
        public string SubtitleText
        {
            get => (string)GetValue(SubtitleTextProperty);
            set => SetValue(SubtitleTextProperty, value);
        }

        /// <summary>
        /// 最终金额文案。等待金额滚动期间发生变化时会同步到滚动金额。
        /// </summary>
        public string AmountText
        {
            get => (string)GetValue(AmountTextProperty);
            set => SetValue(AmountTextProperty, value);
        }

        /// <summary>
        /// 滚动展示的金额文案。
        /// </summary>
        public string RollingAmountText
        {
            get => (string)GetValue(RollingAmountTextProperty);
            set => SetValue(RollingAmountTextProperty, value);
        }

        /// <summary>
        /// 是否在显示弹窗时从“??”逐位滚动到最终金额。
        /// </summary>
        public bool IsRollingAmountAnimationEnabled
        {
            get => (bool)GetValue(IsRollingAmountAnimationEnabledProperty);
            set => SetValue(IsRollingAmountAnimationEnabledProperty, value);
        }

        /// <summary>
        /// 领取按钮文本，保留给原有调用方；EffectiveClaimButtonContent 会自动同步它。
        /// </summary>
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// 自定义领取按钮内容，可为字符串、图片或任意 UIElement。
        /// </summary>
        public object ClaimButtonContent
        {
            get => GetValue(ClaimButtonContentProperty);
            set => SetValue(ClaimButtonContentProperty, value);
        }

        /// <summary>
        /// 自定义领取按钮内容模板。
        /// </summary>
        public DataTemplate ClaimButtonContentTemplate
        {
            get => (DataTemplate)GetValue(ClaimButtonContentTemplateProperty);
            set => SetValue(ClaimButtonContentTemplateProperty, value);
        }

        /// <summary>
        /// 实际显示在领取按钮中的内容，来自 ClaimButtonContent 或 ButtonText。
        /// </summary>
        public object EffectiveClaimButtonContent
        {
            get => GetValue(EffectiveClaimButtonContentProperty);
            set => SetValue(EffectiveClaimButtonContentProperty, value);
        }

        /// <summary>
        /// 领取按钮背景刷，默认为原项目的浅金色横向渐变。
        /// </summary>
        public Brush ClaimButtonBackground
        {
            get => (Brush)GetValue(ClaimButtonBackgroundProperty);
            set => SetValue(ClaimButtonBackgroundProperty, value);
        }

        /// <summary>
        /// 领取按钮文字颜色。
        /// </summary>
        public Brush ClaimButtonForeground
        {
            get => (Brush)GetValue(ClaimButtonForegroundProperty);
            set => SetValue(ClaimButtonForegroundProperty, value);
        }

        /// <summary>
        /// 领取按钮宽度。
        /// </summary>
        public double ClaimButtonWidth
        {
            get => (double)GetValue(ClaimButtonWidthProperty);
            set => SetValue(ClaimButtonWidthProperty, value);
        }

        /// <summary>
        /// 领取按钮高度。
        /// </summary>
        public double ClaimButtonHeight
        {
            get => (double)GetValue(ClaimButtonHeightProperty);
            set => SetValue(ClaimButtonHeightProperty, value);
        }

        /// <summary>
        /// 领取按钮圆角。
        /// </summary>
        public CornerRadius ClaimButtonCornerRadius
        {
            get => (CornerRadius)GetValue(ClaimButtonCornerRadiusProperty);
            set => SetValue(ClaimButtonCornerRadiusProperty, value);
        }

        /// <summary>
        /// 领取按钮外边距，默认保持与当前项目页面一致。
        /// </summary>
        public Thickness ClaimButtonMargin
        {
            get => (Thickness)GetValue(ClaimButtonMarginProperty);
            set => SetValue(ClaimButtonMarginProperty, value);
        }

        /// <summary>
        /// 是否显示底部领取按钮。
        /// </summary>
        public bool ShowClaimButton
        {
            get => (bool)GetValue(ShowClaimButtonProperty);
            set => SetValue(ShowClaimButtonProperty, value);
        }

        /// <summary>
        /// 领取完成后执行的命令。
        /// </summary>
        public ICommand ClaimCommand
        {
            get => (ICommand)GetValue(ClaimCommandProperty);
            set => SetValue(ClaimCommandProperty, value);
        }

        /// <summary>
        /// ClaimCommand 的参数。
        /// </summary>
        public object ClaimCommandParameter
        {
            get => GetValue(ClaimCommandParameterProperty);
            set => SetValue(ClaimCommandParameterProperty, value);
        }

        /// <summary>
        /// 领取动画开始时执行的命令。
        /// </summary>
        public ICommand ClaimStartedCommand
        {
            get => (ICommand)GetValue(ClaimStartedCommandProperty);
            set => SetValue(ClaimStartedCommandProperty, value);
        }

        /// <summary>
        /// ClaimStartedCommand 的参数。
        /// </summary>
        public object ClaimStartedCommandParameter
        {
            get => GetValue(ClaimStartedCommandParameterProperty);
            set => SetValue(ClaimStartedCommandParameterProperty, value);
        }

        /// <summary>
        /// 领取动画完成后执行的命令。
        /// </summary>
        public ICommand ClaimCompletedCommand
        {
            get => (ICommand)GetValue(ClaimCompletedCommandProperty);
            set => SetValue(ClaimCompletedCommandProperty, value);
        }

        /// <summary>
        /// ClaimCompletedCommand 的参数。
        /// </summary>
        public object ClaimCompletedCommandParameter
        {
            get => GetValue(ClaimCompletedCommandParameterProperty);
            set => SetValue(ClaimCompletedCommandParameterProperty, value);
        }

        /// <summary>
        /// 用户点击红包领取按钮时执行的膨胀动画命令。
        /// 命令负责触发动画；金额滚动完成后控件开始飞向目标。
        /// </summary>
        public ICommand EnvelopeSwellingCommand
        {
            get => (ICommand)GetValue(EnvelopeSwellingCommandProperty);
            set => SetValue(EnvelopeSwellingCommandProperty, value);
        }

        /// <summary>
        /// 兼容原有调用名：直接显示红包弹窗。
        /// </summary>
        public void Show()
        {
            ShowReward();
        }

        /// <summary>
        /// 显示红包弹窗，并执行定制的入场动画。
        /// 调用方只需显示该覆盖层，背景遮罩、入场动效和点击领取视觉反馈都由控件自身管理。
        /// </summary>
        public void ShowReward()
        {
            // A show that arrives during the flight is dropped, so the running claim keeps its
            // animations and completes normally.
            if (_isClaiming)
            {
                return;
            }

            // Animations are cleared first. Each one is created with FillBehavior.HoldEnd, so
            // without this step the held values from the last show or hide would override the
            // assignments below.
            ResetAnimations();
            // Keeps IsOpen true when ShowReward is called directly, without re-entering
            // OnIsOpenChanged.
            SetIsOpenSilently(true);
            // Clears flags left by a previous show; _isClaiming is already false here because of
            // the guard above.
            _isWaitingForAmountRoll = false;
            _isClaimCompletionRaised = false;
            ResetRollingAmountText();
            Visibility = Visibility.Visible;
            IsHitTestVisible = true;
            Opacity = 1d;

            // Starting values for the entrance: every layer is transparent and the card sits at
            // EntranceScale with no translation, which matches what Reset leaves behind.
            OverlayBackground.Opacity = 0d;
            RewardLayer.Opacity = 0d;
            RewardCard.Opacity = 0d;
            RewardScale.ScaleX = EntranceScale;
            RewardScale.ScaleY = EntranceScale;
            RewardTranslate.X = 0d;
            RewardTranslate.Y = 0d;

            // The backdrop fades in over BackgroundAnimationMilliseconds while the layer and the
            // card fade in over a fixed 220 ms, and all of them run at once.
            OverlayBackground.BeginAnimation(OpacityProperty, CreateAnimation(0d, 1d, BackgroundAnimationMilliseconds,
                new CubicEase { EasingMode = EasingMode.EaseOut }));
            RewardLayer.BeginAnimation(OpacityProperty, CreateAnimation(0d, 1d, 220, new CubicEase { EasingMode = EasingMode.EaseOut }));
            RewardCard.BeginAnimation(OpacityProperty, CreateAnimation(0d, 1d, 220, new CubicEase { EasingMode = EasingMode.EaseOut }));
            // BackEase EaseOut with Amplitude 0.42 carries the scale slightly past 1 before it
            // settles at 1, for example growing from 0.72 over 360 ms.
            RewardScale.BeginAnimation(ScaleTransform.ScaleXProperty,
                CreateAnimation(EntranceScale, 1d, EntranceMilliseconds, new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.42d }));
            RewardScale.BeginAnimation(ScaleTransform.ScaleYProperty,
                CreateAnimation(EntranceScale, 1d, EntranceMilliseconds, new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = 0.42d }));

            // Scheduled last so the countdown starts together with the entrance; every show
            // replaces any earlier countdown.
            StartAutoClaimTimerIfNeeded();
        }

        /// <summary>
        /// 不执行领取结果，直接播放关闭动画并恢复初始状态。
        /// </summary>
        public void HideReward()
        {
            // An overlay that is not visible has nothing to fade, so it is reset at once and no
            // claim completion runs.
            if (Visibility != Visibility.Visible)
            {
                Reset();
                return;
            }

            // Input is blocked and IsOpen cleared before the fade starts, so clicks during the
            // fade cannot start a claim.
            StopAutoClaimTimer();
            IsHitTestVisible = false;
            SetIsOpenSilently(false);
            // If a flight is in progress, the hide ends in CompleteClaim, so the claim still
            // finishes and its commands run; otherwise only Reset runs and no claim commands or
            // events fire.
            var completed = _isClaiming ? new EventHandler(CompleteClaim) : new EventHandler((_, __) => Reset());
            // Both fades start at once; the content fade uses FadeMilliseconds with a floor of 80,
            // which CreateAnimation then raises to 120.
            BeginHideAnimations(TimeSpan.Zero, TimeSpan.Zero,
                Math.Max(80, FadeMilliseconds),
                completed);
        }

        /// <summary>
        /// 领取按钮点击事件。
        /// 点击后先执行膨胀动画命令，金额滚动完成后再飞向目标。
        /// </summary>
        private void ClaimButton_Click(object sender, RoutedEventArgs e)
        {
            // Ignores repeat clicks while the control is waiting for the roll or flying.
            if (_isClaiming || _isWaitingForAmountRoll)
            {
                return;
            }

            // If the swelling command refuses, the click is dropped before any state changes, so
            // the user can try again; a null command passes this check.
            if (!CanExecuteCommand(EnvelopeSwellingCommand, null))
            {
                return;
            }

            // The flag is set before the command runs, so a roll that completes synchronously
            // inside Execute still reaches BeginClaim.
            _isWaitingForAmountRoll = true;
            // A manual claim cancels the auto-claim countdown, so the timer cannot start the
            // flight before the roll ends.
            StopAutoClaimTimer();
            // Forces the roll flag back to true for this claim, overriding a caller's false
            // without breaking its binding.
            SetCurrentValue(IsRollingAmountAnimationEnabledProperty, true);
            ExecuteCommand(EnvelopeSwellingCommand, null);
        }

        /// <summary>
        /// 金额滚动文本动画完成；仅在用户点击领取后启动时继续卡片飞行。
        /// </summary>
        private void AmountRollingText_AnimationCompleted(object sender, EventArgs e)
        {
            // Completions that arrive when no claim click is pending, for example after Reset, are
            // ignored.
            if (!_isWaitingForAmountRoll)
            {
                return;
            }

            // Cleared before BeginClaim, so that if BeginClaim declines because a command cannot
            // execute, the button works again.
            _isWaitingForAmountRoll = false;
            BeginClaim();
        }

        /// <summary>
        /// 开始领取动画。
        /// 该方法在金额滚动完成或自动领取计时结束后调用，会触发 ClaimStarted、ClaimCompleted 和对应命令。
        /// </summary>
        private void BeginClaim()
        {
            // Guards against a second start coming from the timer, the roll completion or a posted
            // completion callback.
            if (_isClaiming)
            {
                return;
            }

            // Both commands are checked up front, so the flight starts only if the start command
            // and the final ClaimCommand can both run; a refusal leaves the overlay open and idle.
            if (!CanExecuteCommand(ClaimStartedCommand, ClaimStartedCommandParameter) ||
                !CanExecuteCommand(ClaimCommand, ClaimCommandParameter))
            {
                return;
            }

            // From here the claim is committed: the timer is gone and input stays blocked until
            // Reset.
            StopAutoClaimTimer();
            _isClaiming = true;
            IsHitTestVisible = false;

            // Start notifications fire before the animations begin, so handlers see the card at
            // its resting position.
            ExecuteCommand(ClaimStartedCommand, ClaimStartedCommandParameter);
            ClaimStarted?.Invoke(this, EventArgs.Empty);

            // The offset is measured before the translation animation starts, so it is taken from
            // the card's resting position.
            var offset = GetFlightOffset();
            var flightEase = new CubicEase { EasingMode = EasingMode.EaseInOut };
            // Floors: the flight lasts at least 120 ms and the fade at least 80 ms, which
            // CreateAnimation lifts to 120; with the defaults these stay at 780 and 260.
            var flightDuration = Math.Max(120, FlightMilliseconds);
            var fadeDuration = Math.Max(80, FadeMilliseconds);

            // Translation, scale and card opacity share one EaseInOut curve and start together.
            // The card opacity runs for at most 620 ms, so with the default 780 ms flight it
            // reaches CardFinalOpacity 160 ms before the card lands.
            RewardTranslate.BeginAnimation(TranslateTransform.XProperty,
                CreateAnimation(0d, offset.X, flightDuration, flightEase));
            RewardTranslate.BeginAnimation(TranslateTransform.YProperty,
                CreateAnimation(0d, offset.Y, flightDuration, flightEase));
            RewardScale.BeginAnimation(ScaleTransform.ScaleXProperty,
                CreateAnimation(1d, FinalScale, flightDuration, flightEase));
            RewardScale.BeginAnimation(ScaleTransform.ScaleYProperty,
                CreateAnimation(1d, FinalScale, flightDuration, flightEase));
            RewardCard.BeginAnimation(OpacityProperty,
                CreateAnimation(1d, CardFinalOpacity, Math.Min(620, flightDuration), flightEase));

            // The content fade starts 220 ms before the flight ends, at 780 − 220 = 560 ms, so
            // with a 260 ms fade it finishes at 820 ms. That is later than the backdrop fade,
            // which starts at once and ends at 260 ms, so BeginHideAnimations attaches
            // CompleteClaim to the content fade.
            var contentBeginTime = TimeSpan.FromMilliseconds(Math.Max(0, flightDuration - 220));
            BeginHideAnimations(TimeSpan.Zero, contentBeginTime, fadeDuration, CompleteClaim);
        }

        /// <summary>
        /// Ends a claim once: it resets the overlay, then runs ClaimCompletedCommand and
        /// ClaimCommand (each only if CanExecute still holds) and raises ClaimCompleted.
        /// </summary>
        private void CompleteClaim(object sender, EventArgs e)
        {
            // A second call, such as one from HideReward during a flight, returns here.
            if (_isClaimCompletionRaised)
            {
                return;
            }

            _isClaimCompletionRaised = true;

            // Reset runs before the commands and the event, so handlers find _isClaiming false and
            // may call ShowReward again for the next reward.
            Reset();
            ExecuteCommand(ClaimCompletedCommand, ClaimCompletedCommandParameter);
            ExecuteCommand(ClaimCommand, ClaimCommandParameter);
            ClaimCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the vector from the card's centre to the landing point on TargetElement, with
        /// both points in this overlay's coordinates, so it can be used directly as the card's
        /// translation.
        /// </summary>
        private Vector GetFlightOffset()
        {
            if (TargetElement == null)
            {
                return new Vector(0d, 0d);
            }

            // For example, a card centred at (500, 400) and a landing point that maps to (32, 330)
            // give an offset of (−468, −70).
            var cardCenter = RewardCard.TransformToVisual(this).Transform(new Point(RewardCard.ActualWidth / 2d, RewardCard.ActualHeight / 2d));
            var targetCenter = new Point(TargetElement.ActualWidth * TargetHorizontalRatio, TargetElement.ActualHeight * TargetVerticalRatio);
            return TargetElement.TransformToVisual(this).Transform(targetCenter) - cardCenter;
        }

        /// <summary>
        /// Returns the control to its collapsed resting state, with the same starting values
        /// ShowReward sets, and clears the claim flags and the timer; _isClaimCompletionRaised is
        /// left unchanged.
        /// </summary>
        private void Reset()
        {
            ResetAnimations();
            Visibility = Visibility.Collapsed;
            IsHitTestVisible = false;
            Opacity = 0d;
            OverlayBackground.Opacity = 0d;
            RewardLayer.Opacity = 0d;
            RewardCard.Opacity = 0d;
            RewardScale.ScaleX = EntranceScale;
            RewardScale.ScaleY = EntranceScale;
            RewardTranslate.X = 0d;
            RewardTranslate.Y = 0d;
            _isClaiming = false;
            _isWaitingForAmountRoll = false;
            StopAutoClaimTimer();
            SetIsOpenSilently(false);
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the animation, so each property falls back to its
        /// local value; this covers the overlay's own Opacity and every animated element.
        /// </summary>
        private void ResetAnimations()
        {
            BeginAnimation(OpacityProperty, null);
            OverlayBackground.BeginAnimation(OpacityProperty, null);
            RewardLayer.BeginAnimation(OpacityProperty, null);
            RewardCard.BeginAnimation(OpacityProperty, null);
            RewardScale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            RewardScale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
            RewardTranslate.BeginAnimation(TranslateTransform.XProperty, null);
            RewardTranslate.BeginAnimation(TranslateTransform.YProperty, null);
        }

        /// <summary>
        /// Turns the flag off while the placeholder is written and back on afterwards, so the
        /// switch to the placeholder happens with animation disabled and later amount changes see
        /// it enabled.
        /// </summary>
        private void ResetRollingAmountText()
        {
            SetCurrentValue(IsRollingAmountAnimationEnabledProperty, false);
            SetCurrentValue(RollingAmountTextProperty, GetInitialRollingAmountText());
            SetCurrentValue(IsRollingAmountAnimationEnabledProperty, true);
        }

        private string GetInitialRollingAmountText()
        {
            return DefaultRollingAmountText;
        }

        /// <summary>
        /// 启动覆盖层的退场动画。
        /// beginTime 可用于传入填充动画先完成后再淡出的时间差。
        /// </summary>
        private void BeginHideAnimations(TimeSpan backgroundBeginTime, TimeSpan contentBeginTime, int contentFadeMilliseconds, EventHandler completed)
        {
            // Fades the backdrop and content from their current opacity to zero and attaches the
            // completion handler to whichever fade ends later. The current values, which may be
            // mid-animation, are read first because removing an animation makes a property jump
            // back to its local value; writing them back as local values lets each new fade start
            // where the old one stopped.
            var currentBackgroundOpacity = OverlayBackground.Opacity;
            var currentContentOpacity = RewardLayer.Opacity;

            OverlayBackground.BeginAnimation(OpacityProperty, null);
            RewardLayer.BeginAnimation(OpacityProperty, null);

            OverlayBackground.Opacity = currentBackgroundOpacity;
            RewardLayer.Opacity = currentContentOpacity;

            var backgroundAnimation = CreateAnimation(currentBackgroundOpacity, 0d, BackgroundAnimationMilliseconds,
                new CubicEase { EasingMode = EasingMode.EaseOut });
            var contentAnimation = CreateAnimation(currentContentOpacity, 0d, contentFadeMilliseconds,
                new CubicEase { EasingMode = EasingMode.EaseOut });

            // BeginTime delays the start of a fade without lengthening it.
            backgroundAnimation.BeginTime = backgroundBeginTime;
            contentAnimation.BeginTime = contentBeginTime;

            if (completed != null)
            {
                // The end times repeat CreateAnimation's 120 ms floor so they match the real
                // durations. In HideReward with the defaults both end at 260 ms, and the tie goes
                // to the content fade.
                var backgroundEnd = backgroundBeginTime.TotalMilliseconds + Math.Max(120, BackgroundAnimationMilliseconds);
                var contentEnd = contentBeginTime.TotalMilliseconds + Math.Max(120, contentFadeMilliseconds);

                if (backgroundEnd > contentEnd)
                {
                    backgroundAnimation.Completed += completed;
                }
                else
                {
                    contentAnimation.Completed += completed;
                }
            }

            // Starting these animations replaces any earlier opacity animations on the same
            // elements.
            OverlayBackground.BeginAnimation(OpacityProperty, backgroundAnimation);
            RewardLayer.BeginAnimation(OpacityProperty, contentAnimation);
        }

        /// <summary>
        /// Restarts the countdown; any earlier timer is stopped first, so only one can be pending
        /// at a time.
        /// </summary>
        private void StartAutoClaimTimerIfNeeded()
        {
            StopAutoClaimTimer();

            if (!AutoClaim)
            {
                return;
            }

            // A DispatcherTimer ticks on the dispatcher's thread, so BeginClaim runs on the same
            // thread as the animations.
            _autoClaimTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(Math.Max(0, AutoClaimDelayMilliseconds))
            };
            _autoClaimTimer.Tick += AutoClaimTimer_Tick;
            _autoClaimTimer.Start();
        }

        private void AutoClaimTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped on its first tick because DispatcherTimer repeats; BeginClaim
            // then runs whether or not a roll took place, and EnvelopeSwellingCommand is skipped.
            StopAutoClaimTimer();
            BeginClaim();
        }

        private void StopAutoClaimTimer()
        {
            if (_autoClaimTimer == null)
            {
                return;
            }

            // Unhooking the handler as well as stopping the timer means a discarded timer keeps no
            // reference back to this control.
            _autoClaimTimer.Stop();
            _autoClaimTimer.Tick -= AutoClaimTimer_Tick;
            _autoClaimTimer = null;
        }

        /// <summary>
        /// A missing command counts as allowed, so optional commands do not block a claim.
        /// </summary>
        private static bool CanExecuteCommand(ICommand command, object parameter)
        {
            return command == null || command.CanExecute(parameter);
        }

        /// <summary>
        /// CanExecute is asked again at execution time, and a command that has become unavailable
        /// is skipped without notice.
        /// </summary>
        private static void ExecuteCommand(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        /// <summary>
        /// Fills only the brushes that are still null; the factory methods below build a new
        /// default for each instance.
        /// </summary>
        private void SetDefaultBrushes()
        {
            if (CardBackground == null)
            {
                SetCurrentValue(CardBackgroundProperty, CreateDefaultCardBackground());
            }

            if (ClaimButtonBackground == null)
            {
                SetCurrentValue(ClaimButtonBackgroundProperty, CreateDefaultClaimButtonBackground());
            }
        }

        private void RefreshEffectiveRewardContent()
        {
            // With custom content, only RewardContentTemplate is used, and it may be null. Without
            // custom content, the sentinel is paired with RewardContentTemplate or, if that is
            // null, the resource keyed DefaultRewardContentTemplate; TryFindResource returns null
            // when no such resource exists.
            var hasCustomContent = RewardContent != null;
            var effectiveContent = hasCustomContent ? RewardContent : DefaultRewardContent;
            var effectiveTemplate = RewardContentTemplate ??
                                    (hasCustomContent ? null : TryFindResource("DefaultRewardContentTemplate") as DataTemplate);

            SetCurrentValue(EffectiveRewardContentProperty, effectiveContent);
            SetCurrentValue(EffectiveRewardContentTemplateProperty, effectiveTemplate);
        }

        private void RefreshEffectiveClaimButtonContent()
        {
            // ClaimButtonContent takes priority over ButtonText, and setting it back to null
            // brings ButtonText back.
            SetCurrentValue(EffectiveClaimButtonContentProperty, ClaimButtonContent ?? ButtonText);
        }

        /// <summary>
        /// Every animation in the control is built here: durations under 120 ms become 120 ms, and
        /// HoldEnd keeps the final value until ResetAnimations or a new animation on the same
        /// property replaces it.
        /// </summary>
        private static DoubleAnimation CreateAnimation(double from, double to, int milliseconds, IEasingFunction easing)
        {
            return new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromMilliseconds(Math.Max(120, milliseconds)),
                EasingFunction = easing,
                FillBehavior = FillBehavior.HoldEnd
            };
        }

        /// <summary>
        /// Vertical black gradient whose alpha drops from 204 to 179 to 153 out of 255, about 80%,
        /// 70% and 60% from top to bottom.
        /// </summary>
        private static Brush CreateDefaultCardBackground()
        {
            return new LinearGradientBrush
            {
                StartPoint = new Point(0d, 0d),
                EndPoint = new Point(0d, 1d),
                GradientStops =
                {
                    new GradientStop(Color.FromArgb(204, 0, 0, 0), 0d),
                    new GradientStop(Color.FromArgb(179, 0, 0, 0), 0.5d),
                    new GradientStop(Color.FromArgb(153, 0, 0, 0), 1d)
                }
            };
        }

        /// <summary>
        /// Horizontal two-stop gradient, fully opaque, running from left to right.
        /// </summary>
        private static Brush CreateDefaultClaimButtonBackground()
        {
            return new LinearGradientBrush
            {
                StartPoint = new Point(0d, 0d),
                EndPoint = new Point(1d, 0d),
                GradientStops =
                {
                    new GradientStop(Color.FromRgb(255, 241, 170), 0d),
                    new GradientStop(Color.FromRgb(255, 198, 83), 1d)
                }
            };
        }

        /// <summary>
        /// Maps IsOpen changes made from outside to ShowReward for true and HideReward for false;
        /// the suppress flag filters out the control's own writes.
        /// </summary>
        private static void OnIsOpenChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var overlay = (RewardClaimOverlay)dependencyObject;
            if (overlay._suppressIsOpenChanged)
            {
                return;
            }

            // Setting IsOpen to true during a flight reaches ShowReward, which ignores it while
            // _isClaiming is set.
            if (e.NewValue is bool && (bool)e.NewValue)
            {
                overlay.ShowReward();
            }
            else
            {
                overlay.HideReward();
            }
        }

        /// <summary>
        /// Writes IsOpen with SetCurrentValue, which keeps any binding on it, while the flag makes
        /// OnIsOpenChanged return at once. The change callback runs synchronously inside
        /// SetCurrentValue, which is why the flag can be cleared right afterwards.
        /// </summary>
        private void SetIsOpenSilently(bool value)
        {
            _suppressIsOpenChanged = true;
            SetCurrentValue(IsOpenProperty, value);
            _suppressIsOpenChanged = false;
        }

        /// <summary>
        /// Recomputes the effective content whenever the content or its template changes.
        /// </summary>
        private static void OnRewardContentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((RewardClaimOverlay)dependencyObject).RefreshEffectiveRewardContent();
        }

        /// <summary>
        /// Keeps the roll in step with an amount that arrives after the claim click. While the
        /// control is waiting, a new amount that differs from RollingAmountText is copied into it
        /// to start a roll; an amount equal to it cannot produce a roll, so the completion handler
        /// is posted instead.
        /// </summary>
        private static void OnAmountTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var overlay = (RewardClaimOverlay)dependencyObject;
            if (!overlay._isWaitingForAmountRoll)
            {
                return;
            }

            // A null amount is treated as an empty string for the comparison.
            var amountText = e.NewValue as string ?? string.Empty;
            if (string.Equals(overlay.RollingAmountText, amountText, StringComparison.Ordinal))
            {
                // Posted with BeginInvoke so that BeginClaim runs after this property change has
                // finished, not inside it. For example, if RollingAmountText already shows 8.88
                // and AmountText is set to 8.88, the flight starts on the next dispatcher pass.
                overlay.Dispatcher.BeginInvoke(new Action(() => overlay.AmountRollingText_AnimationCompleted(overlay, EventArgs.Empty)), DispatcherPriority.Normal);
            }
            else
            {
                overlay.SetCurrentValue(RollingAmountTextProperty, amountText);
            }
        }

        /// <summary>
        /// Keeps EffectiveClaimButtonContent in step with ButtonText and ClaimButtonContent.
        /// </summary>
        private static void OnClaimButtonContentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((RewardClaimOverlay)dependencyObject).RefreshEffectiveClaimButtonContent();
        }
    }
}
