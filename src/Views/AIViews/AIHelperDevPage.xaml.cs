/*
 * Code-behind for a page whose button sends a custom analytics event in the "AI助手" category. The
 * event carries this control's Tag as text and the action "点击催一下".
 */
using PDFConverter.Utils;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views.AIViews
{
    /// <summary>
    /// AIHelperDevPage.xaml 的交互逻辑
    /// </summary>
    public partial class AIHelperDevPage : UserControl
    {
        public AIHelperDevPage()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // When Tag is null, null is passed as the second argument.
            BelviLixAnalysisManager.TrackCustomEventReport("AI助手", Tag?.ToString(), "点击催一下", "", "");
        }
    }
}
