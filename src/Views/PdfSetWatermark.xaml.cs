/*
 * Code-behind for the watermark view, whose one handler sends the user into the VIP purchase flow
 * from a text block click.
 */
using Torlavex.AppBase;
using PDFConverter.Helper;
using PDFConverter.Utils;
using System.Windows.Input;

namespace PDFConverter.Views
{
    public partial class PdfSetWatermark
    {
        public PdfSetWatermark()
        {
            InitializeComponent();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var isVip = SettingService.Instance.IsVip;
            var value = "PDF_Add_Watermark";
            // Reports the VIP entry event with the current VIP flag, then opens the goods window,
            // records the first VIP visit and sends a VIP visit message.
            BelviLixAnalysisManager.ReportEnterVip("PDFAddWM", isVip, false, value);
            AppManager.Current.Payment.OpenGoodsWindow();
            SettingConfig.SaveFirstVisitVip();
            LimitToast.BelviLixAnalyTool.SendDownloaderMsg(Enums.BDConvertType.VIPVisit);

        }
    }
}
