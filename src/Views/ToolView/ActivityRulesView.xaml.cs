/*
 * Code-behind for a user control whose only behavior is opening the promotion agreement when a
 * text block is clicked.
 */
using System.Diagnostics;
using Torlavex.AppBase;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Views.ToolView
{
    /// <summary>
    /// ActivityRulesView.xaml 的交互逻辑
    /// </summary>
    public partial class ActivityRulesView : UserControl
    {
        public ActivityRulesView()
        {
            InitializeComponent();
          
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hands the URL to Process.Start, so the system's default handler opens it.
            Process.Start(AppManager.Current.LegalInfo.PromotionAgreementUrl);
        }

      
    }
}
