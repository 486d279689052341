/*
 * Attached properties that animate a FrameworkElement in and out by scaling and moving it through
 * transforms added to its RenderTransform. Setting IsOpen to true starts an open animation once
 * the element is loaded: it grows from MinScale at the OpenStart offset to full size with no
 * offset. Setting IsOpen to false snaps both transforms back to identity. Changing CloseTrigger to
 * any new value plays the reverse, shrinking toward the CloseEnd point, but only while IsOpen is
 * still true. The two transforms are created once per element and cached, and each run first
 * clears any running animations.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PDFConverter.Behaviors
{
    /// <summary>
    /// 通过附加属性驱动缩放动画，避免弹窗内已有自定义动效被占用。
    /// </summary>
    public static class ScaleTransitionBehavior
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.RegisterAttached(
                "IsOpen",
                typeof(bool),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(false, OnIsOpenChanged));

        /// <summary>
        /// Works as a counter: the number itself is never read, only that it changed, so a view
        /// model can request a close by incrementing it.
        /// </summary>
        public static readonly DependencyProperty CloseTriggerProperty =
            DependencyProperty.RegisterAttached(
                "CloseTrigger",
                typeof(int),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(0, OnCloseTriggerChanged));

        /// <summary>
        /// Offset, in device-independent units, where the open animation starts; because the
        /// transform origin is the top-left corner, the default 0 grows the element out of its own
        /// top-left corner.
        /// </summary>
        public static readonly DependencyProperty OpenStartXProperty =
            DependencyProperty.RegisterAttached(
                "OpenStartX",
                typeof(double),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(0d));

        public static readonly DependencyProperty OpenStartYProperty =
            DependencyProperty.RegisterAttached(
                "OpenStartY",
                typeof(double),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(0d));

        /// <summary>
        /// NaN means the close uses the element's ActualWidth. Example: with defaults, a 400x300
        /// element ends translated by (400,300) and scaled to 0.01, so it shrinks into a 4x3 box at
        /// its bottom-right corner.
        /// </summary>
        public static readonly DependencyProperty CloseEndXProperty =
            DependencyProperty.RegisterAttached(
                "CloseEndX",
                typeof(double),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty CloseEndYProperty =
            DependencyProperty.RegisterAttached(
                "CloseEndY",
                typeof(double),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// Applies to both directions; values below zero are clamped to zero, which makes the
        /// change instant.
        /// </summary>
        public static readonly DependencyProperty DurationSecondsProperty =
            DependencyProperty.RegisterAttached(
                "DurationSeconds",
                typeof(double),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(1d));

        /// <summary>
        /// Scale at the small end of both animations; NaN or infinity fall back to 0.01, and
        /// negatives become 0.
        /// </summary>
        public static readonly DependencyProperty MinScaleProperty =
            DependencyProperty.RegisterAttached(
                "MinScale",
                typeof(double),
                typeof(ScaleTransitionBehavior),
                new PropertyMetadata(0.01d));

        /// <summary>
        /// Private caches for the transforms that EnsureTransforms inserted, so later runs animate
        /// the same objects instead of adding more to the group.
        /// </summary>
        private static readonly DependencyProperty ScaleProperty =
            DependencyProperty.RegisterAttached(
                "Scale",
                typeof(ScaleTransform),
                typeof(ScaleTransitionBehavior));

        private static readonly DependencyProperty TranslateProperty =
            DependencyProperty.RegisterAttached(
                "Translate",
                typeof(TranslateTransform),
                typeof(ScaleTransitionBehavior));

        public static bool GetIsOpen(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsOpenProperty);
        }

        public static void SetIsOpen(DependencyObject obj, bool value)
        {
            obj.SetValue(IsOpenProperty, value);
        }

        public static int GetCloseTrigger(DependencyObject obj)
        {
            return (int)obj.GetValue(CloseTriggerProperty);
        }

        public static void SetCloseTrigger(DependencyObject obj, int value)
        {
            obj.SetValue(CloseTriggerProperty, value);
        }

        public static double GetOpenStartX(DependencyObject obj)
        {
            return (double)obj.GetValue(OpenStartXProperty);
        }

        public static void SetOpenStartX(DependencyObject obj, double value)
        {
            obj.SetValue(OpenStartXProperty, value);
        }

        public static double GetOpenStartY(DependencyObject obj)
        {
            return (double)obj.GetValue(OpenStartYProperty);
        }

        public static void SetOpenStartY(DependencyObject obj, double value)
        {
            obj.SetValue(OpenStartYProperty, value);
        }

        public static double GetCloseEndX(DependencyObject obj)
        {
            return (double)obj.GetValue(CloseEndXProperty);
        }

        public static void SetCloseEndX(DependencyObject obj, double value)
        {
            obj.SetValue(CloseEndXProperty, value);
        }

        public static double GetCloseEndY(DependencyObject obj)
        {
            return (double)obj.GetValue(CloseEndYProperty);
        }

        public static void SetCloseEndY(DependencyObject obj, double value)
        {
            obj.SetValue(CloseEndYProperty, value);
        }

        public static double GetDurationSeconds(DependencyObject obj)
        {
            return (double)obj.GetValue(DurationSecondsProperty);
        }

        public static void SetDurationSeconds(DependencyObject obj, double value)
        {
            obj.SetValue(DurationSecondsProperty, value);
        }

        public static double GetMinScale(DependencyObject obj)
        {
            return (double)obj.GetValue(MinScaleProperty);
        }

        public static void SetMinScale(DependencyObject obj, double value)
        {
            obj.SetValue(MinScaleProperty, value);
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element)
            {
                return;
            }

            // Any new value other than true resets at once, without waiting for Loaded.
            if (e.NewValue is bool isOpen && isOpen)
            {
                RunWhenLoaded(element, () => BeginOpenAnimation(element));
            }
            else
            {
                ResetTransform(element);
            }
        }

        private static void OnCloseTriggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element || Equals(e.OldValue, e.NewValue))
            {
                return;
            }

            // IsOpen is checked when the queued action runs, not here, so setting IsOpen to false
            // right after the trigger cancels the close.
            RunWhenLoaded(element, () => BeginCloseAnimation(element));
        }

        private static void BeginOpenAnimation(FrameworkElement element)
        {
            var transforms = EnsureTransforms(element);
            // Running animations must be removed first: an animated value overrides the local
            // value, so the start values set next would not show otherwise.
            ResetAnimations(transforms);

            var minScale = GetSafeMinScale(element);
            var openStartX = GetSafeCoordinate(GetOpenStartX(element), 0d);
            var openStartY = GetSafeCoordinate(GetOpenStartY(element), 0d);

            // The base values match each animation's From value, so nothing jumps before the first
            // frame.
            transforms.Scale.ScaleX = minScale;
            transforms.Scale.ScaleY = minScale;
            transforms.Translate.X = openStartX;
            transforms.Translate.Y = openStartY;

            // EaseOut starts fast and slows into the full-size pose; the close uses EaseIn, its
            // mirror image.
            var easing = new CubicEase { EasingMode = EasingMode.EaseOut };

            BeginAnimation(transforms.Scale, ScaleTransform.ScaleXProperty, minScale, 1, element, easing);
            BeginAnimation(transforms.Scale, ScaleTransform.ScaleYProperty, minScale, 1, element, easing);
            BeginAnimation(transforms.Translate, TranslateTransform.XProperty, openStartX, 0, element, easing);
            BeginAnimation(transforms.Translate, TranslateTransform.YProperty, openStartY, 0, element, easing);
        }

        private static void BeginCloseAnimation(FrameworkElement element)
        {
            // A close is ignored when the element is not open, so a trigger change while hidden
            // does nothing.
            if (!GetIsOpen(element))
            {
                return;
            }

            var transforms = EnsureTransforms(element);
            ResetAnimations(transforms);

            var minScale = GetSafeMinScale(element);
            // The end point is resolved when the queued action runs, so the fallback uses the
            // element's size at that moment.
            var closeEndX = ResolveCloseEndX(element);
            var closeEndY = ResolveCloseEndY(element);

            transforms.Scale.ScaleX = 1;
            transforms.Scale.ScaleY = 1;
            transforms.Translate.X = 0;
            transforms.Translate.Y = 0;

            var easing = new CubicEase { EasingMode = EasingMode.EaseIn };

            BeginAnimation(transforms.Scale, ScaleTransform.ScaleXProperty, 1, minScale, element, easing);
            BeginAnimation(transforms.Scale, ScaleTransform.ScaleYProperty, 1, minScale, element, easing);
            BeginAnimation(transforms.Translate, TranslateTransform.XProperty, 0, closeEndX, element, easing);
            BeginAnimation(transforms.Translate, TranslateTransform.YProperty, 0, closeEndY, element, easing);
        }

        private static void ResetTransform(FrameworkElement element)
        {
            // Runs when IsOpen turns false: it clears the animations and leaves the element
            // unscaled and unmoved, so a held close pose does not remain.
            var transforms = EnsureTransforms(element);
            ResetAnimations(transforms);

            transforms.Scale.ScaleX = 1;
            transforms.Scale.ScaleY = 1;
            transforms.Translate.X = 0;
            transforms.Translate.Y = 0;
        }

        private static AnimationTransforms EnsureTransforms(FrameworkElement element)
        {
            var scale = element.GetValue(ScaleProperty) as ScaleTransform;
            var translate = element.GetValue(TranslateProperty) as TranslateTransform;

            // Both cached transforms must be present to be reused; otherwise a fresh pair is built
            // and inserted.
            if (scale != null && translate != null)
            {
                return new AnimationTransforms(scale, translate);
            }

            scale = new ScaleTransform(1, 1);
            translate = new TranslateTransform(0, 0);

            var currentTransform = element.RenderTransform;
            var transformGroup = currentTransform as TransformGroup;
            // A transform that is not a group is wrapped in a new group and kept first so it still
            // applies; an identity transform is dropped.
            if (transformGroup == null)
            {
                transformGroup = new TransformGroup();
                if (currentTransform != null && !currentTransform.Value.IsIdentity)
                {
                    transformGroup.Children.Add(currentTransform);
                }

                element.RenderTransform = transformGroup;
            }

            // Scale is added before translate, so scaling happens first and the offset is not
            // scaled: a translate of 100 moves the element 100 units at any scale.
            transformGroup.Children.Add(scale);
            transformGroup.Children.Add(translate);
            // Origin (0,0) anchors scaling at the top-left corner, the point the start and end
            // offsets are measured from; any origin set earlier is replaced.
            element.RenderTransformOrigin = new Point(0, 0);
            element.SetValue(ScaleProperty, scale);
            element.SetValue(TranslateProperty, translate);

            return new AnimationTransforms(scale, translate);
        }

        private static void ResetAnimations(AnimationTransforms transforms)
        {
            // Passing null removes the animation, so the property shows its base value again.
            transforms.Scale.BeginAnimation(ScaleTransform.ScaleXProperty, null);
            transforms.Scale.BeginAnimation(ScaleTransform.ScaleYProperty, null);
            transforms.Translate.BeginAnimation(TranslateTransform.XProperty, null);
            transforms.Translate.BeginAnimation(TranslateTransform.YProperty, null);
        }

        private static void BeginAnimation(Animatable target, DependencyProperty property, double from, double to, DependencyObject owner, IEasingFunction easing)
        {
            // Read from the owner for each animation, so all four animations in one run share the
            // same duration.
            var durationSeconds = Math.Max(0, GetDurationSeconds(owner));
            var animation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromSeconds(durationSeconds)),
                EasingFunction = easing,
                FillBehavior = FillBehavior.HoldEnd
            };

            // HoldEnd keeps the final value after the animation ends; SnapshotAndReplace drops any
            // clock still running on that property.
            target.BeginAnimation(property, animation, HandoffBehavior.SnapshotAndReplace);
        }

        private static void RunWhenLoaded(FrameworkElement element, Action action)
        {
            // Even when the element is loaded, the action is queued at Loaded priority, so it runs
            // after the current property change and after any pending higher-priority layout work.
            if (element.IsLoaded)
            {
                element.Dispatcher.BeginInvoke(action, DispatcherPriority.Loaded);
                return;
            }

            // The handler removes itself on the first Loaded so it runs once; each call made
            // before loading adds its own handler, and each one queues its own action.
            RoutedEventHandler loadedHandler = null;
            loadedHandler = (_, _) =>
            {
                element.Loaded -= loadedHandler;
                element.Dispatcher.BeginInvoke(action, DispatcherPriority.Loaded);
            };

            element.Loaded += loadedHandler;
        }

        private static double ResolveCloseEndX(FrameworkElement element)
        {
            var configuredValue = GetSafeCoordinate(GetCloseEndX(element), element.ActualWidth);
            return configuredValue;
        }

        private static double ResolveCloseEndY(FrameworkElement element)
        {
            var configuredValue = GetSafeCoordinate(GetCloseEndY(element), element.ActualHeight);
            return configuredValue;
        }

        private static double GetSafeCoordinate(double value, double fallback)
        {
            // NaN or infinity get the fallback; any finite value, negative ones included, is kept.
            return double.IsNaN(value) || double.IsInfinity(value) ? fallback : value;
        }

        private static double GetSafeMinScale(DependencyObject owner)
        {
            var minScale = GetMinScale(owner);
            return double.IsNaN(minScale) || double.IsInfinity(minScale) ? 0.01d : Math.Max(0d, minScale);
        }

        /// <summary>
        /// Pairs the two transforms so the helpers can return and pass them together.
        /// </summary>
        private readonly struct AnimationTransforms
        {
            public AnimationTransforms(ScaleTransform scale, TranslateTransform translate)
            {
                Scale = scale;
                Translate = translate;
            }

            public ScaleTransform Scale { get; }

            public TranslateTransform Translate { get; }
        }
    }
}
