using PDFConverter.Enums;
using PDFConverter.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PDFConverter.LimitToast
{
    /// <summary>
    /// The app's report points (steps of a job, tasks, VIP visits, conversion rates ...), each one
    /// event of the analytics (BelviLixAnalysisManager).
    /// </summary>
    public static class BelviLixAnalyTool
    {
        /// <summary>A click on sign-in and its state.</summary>
        public static void LoginStatueReport(string location, string status)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("Login", location, "Click", status);
        }

        /// <summary>A step of a PDF/Word conversion and what happened there.</summary>
        public static void PdfWordConversionReport(ConvertType convertType, string step, string detail)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("PDF_Word_Conversion", convertType.ToString(), step, "", detail);
        }

        /// <summary>A file handed to the conversion service.</summary>
        public static void ConvertFileReport(string key, string fileName, ConvertType convertType)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("Convert_File", convertType.ToString(), "Upload", key, fileName);
        }

        /// <summary>A file that failed to convert, uploaded for inspection, and why it failed.</summary>
        public static void ConvertErrorFileUploadRepor(ConvertType convertType, string key, string filePath, string failedReason)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("Convert_Error_File", convertType.ToString(), key, filePath, failedReason);
        }

        /// <summary>A visit to the downloader or VIP entry.</summary>
        public static void SendDownloaderMsg(BDConvertType type, bool isVip = false, string detail = "")
        {
            BelviLixAnalysisManager.TrackCustomEventReport("Downloader", type.ToString(), detail, isVip ? "VIP" : "NotVIP");
        }

        /// <summary>A task's state (Begin, Finish, Failed ...) with the number of files it covers.</summary>
        public static void SendEveryTasks(string eventName, string location, string actionType, string status, IEnumerable tasks, object task = null, string detail = "", bool isError = false)
        {
            var count = tasks?.Cast<object>().Count() ?? (task == null ? 0 : 1);
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, location, actionType, status,
                isError ? "Error: " + detail : $"{count} {detail}".Trim());
        }

        /// <summary>Step n of the job of convertType.</summary>
        public static void SendNewReportStepName(ConvertType convertType, string step)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("Step_" + convertType, convertType.ToString(), step);
        }

        /// <summary>A use of an editor function.</summary>
        public static void SendReportFunction(string function)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("Function", "", function);
        }

        public static void SendReportFunction(ConvertType function) => SendReportFunction(function.ToString());

        /// <summary>The safety prompt: its place, action, state and whether it was shown or clicked.</summary>
        public static void SendSafity(string eventName, string location, string status, string action)
        {
            BelviLixAnalysisManager.TrackCustomEventReport("Safity_" + eventName, location, action, status);
        }

        /// <summary>A success-rate event with its properties.</summary>
        public static void SendTransRateReporty(string eventName, string location, string action, IDictionary<string, string> properties)
        {
            var detail = properties == null ? "" : string.Join(";", properties.Select(p => p.Key + "=" + p.Value));
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, location, action, "", detail);
        }

        /// <summary>A step on the way to VIP.</summary>
        public static void SendVipRelatedReporty(string eventName, string location, string action)
        {
            BelviLixAnalysisManager.TrackCustomEventReport(eventName, location, action);
        }
    }
}
