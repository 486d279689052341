/*
 * Turns the panel's button clicks into three bubbling routed events, Close, FullTranslation and
 * Copy, so a parent element can react without holding a reference to this control. Copy carries
 * the current text of _TextContent in the Info of a FunctionEventArgs<string>. Translation passes
 * text on to SetText of the TranslationPanelViewModel found in DataContext. Because it reaches
 * that view model through an as-cast, it needs DataContext to already be a
 * TranslationPanelViewModel.
 */
using System;
using HandyControl.Data;
using PDFConverter.AI;
using PDFConverter.ViewModel.Translating;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Controls
{
    /// <summary>
    /// TranslationPanel.xaml 的互動邏輯
    /// </summary>
    public partial class TranslationPanelControl : UserControl
    {
        public TranslationPanelControl()
        {
            InitializeComponent();
        }
        #region 依赖属性

        #region 关闭事件
        /// <summary>
        /// Bubble routing lets any ancestor attach a handler for "Close" on itself and catch the
        /// event as it travels up from this control.
        /// </summary>
        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent("Close", RoutingStrategy.Bubble, typeof(EventHandler), typeof(TranslationPanelControl));

        /// <summary>
        /// The add and remove accessors go through AddHandler and RemoveHandler, so both += in code
        /// and an attribute in XAML attach to the routed event rather than to a plain delegate
        /// field.
        /// </summary>
        public event EventHandler Close
        {
            add => AddHandler(CloseEvent, value);
            remove => RemoveHandler(CloseEvent, value);
        }
        #endregion


        #region 全文翻译
        public static readonly RoutedEvent FullTranslationEvnet = EventManager.RegisterRoutedEvent("FullTranslation", RoutingStrategy.Bubble, typeof(EventHandler), typeof(TranslationPanelControl));

        public event EventHandler FullTranslation
        {
            add => AddHandler(FullTranslationEvnet, value);
            remove => RemoveHandler(FullTranslationEvnet, value);
        }

        #endregion
        #region 复制
        /// <summary>
        /// Unlike Close and FullTranslation, Copy is registered with
        /// EventHandler&lt;FunctionEventArgs&lt;string&gt;&gt;, so subscribers receive the text to
        /// copy in the Info property.
        /// </summary>
        public static readonly RoutedEvent CopyEvent = EventManager.RegisterRoutedEvent("Copy", RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<string>>), typeof(TranslationPanelControl));

        public event EventHandler<FunctionEventArgs<string>> Copy
        {
            add => AddHandler(CopyEvent, value);
            remove => RemoveHandler(CopyEvent, value);
        }


        /// <summary>
        /// 点击复制落到调用方
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // Info is read from _TextContent.Text at click time, so handlers get whatever that
            // element shows at that moment.
            this.RaiseEvent(new FunctionEventArgs<string>(CopyEvent, this) { Info = _TextContent.Text });
        }

        private void FullTranslation_Click(object sender, RoutedEventArgs e)
        {
            // The control itself is passed as the source, so handlers higher up can tell which
            // panel asked for a full translation.
            this.RaiseEvent(new RoutedEventArgs(FullTranslationEvnet, this));
        }
        #endregion
        #endregion

        /// <summary>
        /// 翻译
        /// </summary>
        /// <param name="text"></param>
        public void Translation(string text)
        {
            (DataContext as TranslationPanelViewModel).SetText(text);
        }
        #region Clicks

        /// <summary>
        /// 关闭
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(CloseEvent));
        }
        #endregion
    }
}
