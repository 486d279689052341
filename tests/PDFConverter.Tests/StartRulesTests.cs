using System;
using System.IO;
using PDFConverter.Helper;
using PDFConverter.LimitToast;
using Torlavex.AppBase;
using Torlavex.AppBase.Pay;
using Xunit;

namespace PDFConverter.Tests
{
    // The start's non-WPF rules. TorlavexApp itself (HandleArgs, StartTimeMethod, HandleDeviceId) derives from a WPF
    // Application host, which Mono can't load, so these go through the parts it rests on.
    public class StartRulesTests
    {
        [Fact]
        public void PaymentAsTheStartRegistersItLeavesTheUserNotVip()
        {
            var payment = AppManager.Current.Payment;
            var config = new EvritraPayConfig { AppId = ApplicationInformation.Evritra_AppId, MchId = ApplicationInformation.Evritra_MchId, Key = ApplicationInformation.Evritra_Key };
            EvritraPayEx.RegisterEvritraPay(payment, config);
            EvritraQrcodePayV1Ex.RegisterEvritraQrcodePayV1(payment, config);
            payment.AutoQueryQrcodePayState();

            Assert.False(SettingService.Instance.IsVip);
            Assert.False(SettingConfig.Instance.IsVip());
        }

        // The coupon countdown (TorlavexApp.StartTimeMethod) and the once-a-day prompts rest on these rules.
        [Fact]
        public void FrequencyRulesBlockAfterAMarkByMode()
        {
            var key = "Tests." + Guid.NewGuid().ToString("N");
            var frequency = FrequencyController.Instance;
            try
            {
                Assert.True(frequency.CanTrigger(key, TriggerMode.OnceEver));
                Assert.False(frequency.TryGetLastTriggerTime(key, out _));

                frequency.MarkTriggered(key);

                Assert.True(frequency.TryGetLastTriggerTime(key, out var marked));
                Assert.True(DateTime.Now - marked < TimeSpan.FromMinutes(1));
                Assert.False(frequency.CanTrigger(key, TriggerMode.OnceEver));
                Assert.False(frequency.CanTrigger(key, TriggerMode.Daily));
                Assert.False(frequency.CanTrigger(key, TriggerMode.Interval, TimeSpan.FromHours(24)));
                Assert.True(frequency.CanTrigger(key, TriggerMode.Interval, TimeSpan.Zero));
                Assert.Throws<ArgumentNullException>(() => frequency.CanTrigger(key, TriggerMode.Interval));
            }
            finally
            {
                frequency.Reset(key);
            }
        }

        // A free user's whole-document output is cut to the free page limit; a shorter one stays whole.
        [Fact]
        public void FreeOutputIsCutToThePageLimit()
        {
            var path = TestPdf.Write(Path.Combine(Path.GetTempPath(), "limit-" + Guid.NewGuid().ToString("N") + ".pdf"));
            try
            {
                LimitToastHelp.PDFSplitAndMerge(path, 2, false, false);
                Assert.Equal(2, PageCount(path));

                LimitToastHelp.PDFSplitAndMerge(path, 1, false, false);
                Assert.Equal(1, PageCount(path));
                Assert.False(File.Exists(path + ".limit.tmp"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Strings the start reads from App.xaml's ResxResourceDictionary: the title (FindResource throws on a missing
        // key), the tray menu, the editor's open tile, the other page's titles and its file dialogs' filters.
        [Fact]
        public void StringsTheStartReadsExist()
        {
            var strings = new System.Resources.ResourceManager("PDFConverter.Localization.Strings", typeof(ResourceHelper).Assembly);
            foreach (var key in new[] { "WindowsTitle_Evritra", "TrayShowWindow", "TrayHideWindow", "ConfirmExit", "Menu_Open",
                "OtherPdfToImagePdf", "OtherPdfToVectorPdf", "OtherOfdToImage" })
            {
                Assert.False(string.IsNullOrEmpty(strings.GetString(key)), key);
            }
            foreach (var key in new[] { "PdfFileFilter", "TxtFileFilter", "OfdFileFilter" })
            {
                Assert.Equal(2, (strings.GetString(key) ?? key).Split('|').Length);
            }
        }

        private static int PageCount(string path)
        {
            var reader = new iTextSharp.text.pdf.PdfReader(path);
            try { return reader.NumberOfPages; } finally { reader.Close(); }
        }
    }
}
