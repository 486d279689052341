/*
 * Code-behind for a highlight picker. It exposes a brush palette, a history list and a popup flag
 * as notifying CLR properties, along with a SelectedColor dependency property. User actions are
 * turned into bubbling routed events, so a parent can react without holding a reference:
 * SelectedColorChanged fires when a color is selected, and TextHighlighting and AreaHighlight fire
 * from their buttons. The custom color button opens a popup, and the color picker's confirm or
 * cancel closes it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace PDFConverter.Controls
{
    /// <summary>
    /// HighlightControl.xaml 的交互逻辑
    /// </summary>
    public partial class HighlightControl : UserControl, INotifyPropertyChanged
    {
        public HighlightControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Default palette of eight fixed brushes. Replacing the whole collection through Colors
        /// raises PropertyChanged, while adding items relies on the collection's own change
        /// notifications.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Brush> _colors = new System.Collections.ObjectModel.ObservableCollection<Brush>(){
            Brushes.Yellow,
            Brushes.Green,
            Brushes.Blue,
            Brushes.Red,
            Brushes.Purple,
            Brushes.Orange,
            Brushes.Pink,
            Brushes.Brown
        };
        public System.Collections.ObjectModel.ObservableCollection<Brush> Colors
        {
            get => _colors;
            set => SetValue(ref _colors, value);
        }

        /// <summary>
        /// Starts null and holds no items until a caller assigns a collection.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Brush> _history;
        public System.Collections.ObjectModel.ObservableCollection<Brush> Historys
        {
            get => _history;
            set => SetValue(ref _history, value);
        }

        private bool _isCustomColorPopupOpen;
        public bool IsCustomColorPopupOpen
        {
            get { return _isCustomColorPopupOpen; }
            set { SetValue(ref _isCustomColorPopupOpen, value); }
        }

        /// <summary>
        /// The default is Transparent, and setting this property raises no routed event;
        /// SelectedColorChanged comes only from the list selection handler.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor",
            typeof(Brush), typeof(HighlightControl), new PropertyMetadata(Brushes.Transparent));

        public Brush SelectedColor
        {
            get => (Brush) GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        #region 事件
        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Brush>), typeof(HighlightControl));
        public event RoutedEventHandler SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value); 
            remove => RemoveHandler(SelectedColorChangedEvent, value); 
        }

        private void RaiseSelectedColorChanged()
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(SelectedColorChangedEvent, this.SelectedColor);
            RaiseEvent(routedEventArgs);
        }

        #region 文本高亮事件
        public static readonly RoutedEvent TextHighlightingEvent = EventManager.RegisterRoutedEvent("TextHighlighting", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HighlightControl));
        public event RoutedEventHandler TextHighlighting
        {
            add { AddHandler(TextHighlightingEvent, value); }
            remove { RemoveHandler(TextHighlightingEvent, value); }
        }

        private void RaiseTextHighlighting()
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(TextHighlightingEvent);
            RaiseEvent(routedEventArgs);
        }
        #endregion

        #region 区域高亮事件
        public static readonly RoutedEvent AreaHighlightEvent = EventManager.RegisterRoutedEvent("AreaHighlight", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HighlightControl));
        public event RoutedEventHandler AreaHighlight
        {
            add { AddHandler(AreaHighlightEvent, value); }
            remove { RemoveHandler(AreaHighlightEvent, value); }
        }

        private void RaiseAreaHighlight()
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(AreaHighlightEvent);
            RaiseEvent(routedEventArgs);
        }
        #endregion

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Shared setter for the notifying properties. If the value equals the field under
        /// EqualityComparer&lt;T&gt;.Default, it returns false and raises nothing. Otherwise it
        /// stores the value and raises PropertyChanged with the caller's property name. For
        /// example, setting IsCustomColorPopupOpen to true twice raises only one notification.
        /// </summary>
        public bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        #region 事件处理程序
        private void SelectedColorList_Selected(object sender, RoutedEventArgs e)
        {
            // The event carries whatever SelectedColor holds at the moment Selected fires.
            RaiseSelectedColorChanged();
        }

        private void AreaHighlight_Click(object sender, RoutedEventArgs e)
        {
            RaiseAreaHighlight();
        }

        private void TextHighlight_Click(object sender, RoutedEventArgs e)
        {
            RaiseTextHighlighting();
        }

        private void CustomColor_Click(object sender, RoutedEventArgs e)
        {
            // Opens the popup through the notifying property, so any binding to
            // IsCustomColorPopupOpen is updated.
            IsCustomColorPopupOpen = true;
        }

        /// <summary>
        /// Confirming only closes the popup; the color in e is not written to SelectedColor or
        /// Historys here.
        /// </summary>
        private void ColorPicker_Confirmed(object sender, HandyControl.Data.FunctionEventArgs<Color> e)
        {
            IsCustomColorPopupOpen = false;
        }

        private void ColorPicker_Canceled(object sender, EventArgs e)
        {
            IsCustomColorPopupOpen = false;
        }
        #endregion
    }
}
