using iTextSharp.text.pdf;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Utils;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Torlavex.AppBase;

namespace PDFConverter.LimitToast
{
    /// <summary>
    /// 限制提示帮助: the free user's page limit on an output, the VIP option box and the rating prompt.
    /// </summary>
    public static partial class LimitToastHelp
    {
        /// <summary>
        /// Cuts the PDF at path, in place, to its first pageLimit pages (a free user's output); a
        /// document within the limit stays as it is. The two flags change nothing here.
        /// </summary>
        public static void PDFSplitAndMerge(string path, int pageLimit, bool flag1, bool flag2)
        {
            var tempPath = path + ".limit.tmp";
            var reader = new PdfReader(path);
            try
            {
                if (reader.NumberOfPages <= pageLimit)
                {
                    return;
                }
                reader.SelectPages("1-" + pageLimit);
                using (var stream = new FileStream(tempPath, FileMode.Create))
                {
                    var stamper = new PdfStamper(reader, stream);
                    stamper.Close();
                }
            }
            finally
            {
                reader.Close();
            }
            File.Copy(tempPath, path, true);
            File.Delete(tempPath);
        }

        /// <summary>
        /// Tells a free user that eventActionType (e.g. a custom watermark) is for VIPs and offers the
        /// goods window; true when he chose to open it.
        /// </summary>
        public static Task<bool> ShowOptionBox(string eventActionType, ConvertType convertType)
        {
            var open = MessageBox.Show(LanguageHelper.GetValue("OptionBox_VipOnly"), LanguageHelper.GetValue("LimitToast_Title"),
                MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes;
            BelviLixAnalysisManager.TrackCustomEventReport(eventActionType, convertType.ToString(), "OptionBox", open ? "OpenVip" : "Close");
            if (open)
            {
                AppManager.Current.Payment.OpenGoodsWindow();
                SettingConfig.SaveFirstVisitVip();
            }
            return Task.FromResult(open);
        }

        /// <summary>Asks whether the user is content with the job (text) and reports the answer under eventName.</summary>
        public static void ShowRateToast(string eventName, ConvertType convertType, ToastFunctEnum toastFunct, string text)
        {
            var answer = MessageBox.Show(text.Trim(), LanguageHelper.GetValue("RateToast_Title"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, convertType.ToString(), toastFunct.ToString(),
                answer == MessageBoxResult.Yes ? "Satisfied" : "NotSatisfied");
        }
    }
}
