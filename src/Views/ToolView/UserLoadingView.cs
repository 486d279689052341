/*
 * Loading indicator with four balls that hop in turn. When the control loads, StartAnimation gives
 * each ball's TranslateTransform a repeating one-second key-frame animation on Y. The start times
 * are staggered by 0.25 s, so the hops travel across the row like a wave.
 */
namespace PDFConverter.Views.ToolView;

public class UserLoadingView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
{
    internal System.Windows.Media.TranslateTransform Ball1Transform;
    internal System.Windows.Media.TranslateTransform Ball2Transform;
    internal System.Windows.Media.TranslateTransform Ball3Transform;
    internal System.Windows.Media.TranslateTransform Ball4Transform;
    private bool _contentLoaded;

    public UserLoadingView()
    {
        // Loaded can fire again when the control re-enters the visual tree; BeginAnimation then
        // replaces the running animation instead of adding a second one.
        InitializeComponent();
        // 控件加载时启动动画
        Loaded += WaveLoadingControl_Loaded;
    }

    private void WaveLoadingControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        StartAnimation();
    }

    private void StartAnimation()
    {
        // 创建四个小球的动画（从上往下跳动）
        CreateBallAnimation(Ball1Transform, 0, 0.2, -8, 1.0); // 小球1从上往下
        // Each ball starts 0.25 s after the previous one; ball 4, starting at 0.75 s, lands at
        // 0.95 s, inside the 1.0 s cycle.
        CreateBallAnimation(Ball2Transform, 0.25, 0.2, -8, 1.0);  // 小球2从上往下，延迟0.25秒
        CreateBallAnimation(Ball3Transform, 0.5, 0.2, -8, 1.0);   // 小球3从上往下，延迟0.5秒
        CreateBallAnimation(Ball4Transform, 0.75, 0.2, -8, 1.0);   // 小球4从上往下，延迟0.75秒
    }

    /// <summary>
    /// Trace for startTime 0.25, jumpTime 0.2, jumpHeight -8, totalTime 1.0: Y holds 0 until 0.25
    /// s, then eases out to -8 at 0.35 s. That is upward, since WPF Y grows downward. It then eases
    /// in back to 0 at 0.45 s and rests until 1.0 s before the cycle repeats. startTime + jumpTime
    /// must not exceed totalTime, or part of the hop falls outside the cycle.
    /// </summary>
    private void CreateBallAnimation(System.Windows.Media.TranslateTransform transform, 
        double startTime, 
        double jumpTime, 
        double jumpHeight, 
        double totalTime)
    {
        // 创建动画
        System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames bounceAnimation =
            new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames
            {
                Duration = System.TimeSpan.FromSeconds(totalTime),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever
            };

        // 添加关键帧（使用System.Windows.Media.Animation.KeyTime.FromTimeSpan）
        bounceAnimation.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteDoubleKeyFrame(0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(0))));
        // This discrete frame at startTime pins Y at 0 for the whole delay, so the ball does not
        // drift upward before its turn.
        bounceAnimation.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteDoubleKeyFrame(0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(startTime))));
        bounceAnimation.KeyFrames.Add(
            new System.Windows.Media.Animation.EasingDoubleKeyFrame(
                jumpHeight,
                System.Windows.Media.Animation.KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(startTime + jumpTime / 2)),
                new System.Windows.Media.Animation.QuadraticEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut }
            )
        );
        bounceAnimation.KeyFrames.Add(
            new System.Windows.Media.Animation.EasingDoubleKeyFrame(
                0,
                System.Windows.Media.Animation.KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(startTime + jumpTime)),
                new System.Windows.Media.Animation.QuadraticEase { EasingMode = System.Windows.Media.Animation.EasingMode.EaseIn }
            )
        );
        // A frame at totalTime keeps the ball at rest to the end and makes every ball's cycle
        // exactly totalTime long, which keeps the balls in step.
        bounceAnimation.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteDoubleKeyFrame(0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(totalTime)))); // 保持底部静止到周期结束

        // 应用动画到小球
        transform.BeginAnimation(
            System.Windows.Media.TranslateTransform.YProperty,
            bounceAnimation
        );
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    public void InitializeComponent()
    {
        if (this._contentLoaded == true) return;
        this._contentLoaded = true;
        System.Uri resourceLocator = new System.Uri("/PDFConverter;V5.16.21.0;component/views/toolview/userloadingview.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocator);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute, System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.12.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                Ball1Transform = (System.Windows.Media.TranslateTransform)target;
                return;
            case 2:
                Ball2Transform = (System.Windows.Media.TranslateTransform)target;
                return;
            case 3:
                Ball3Transform = (System.Windows.Media.TranslateTransform)target;
                return;
            case 4:
                Ball4Transform = (System.Windows.Media.TranslateTransform)target;
                return;
            default:
                this._contentLoaded = true;
                return;
        }
    }
}
