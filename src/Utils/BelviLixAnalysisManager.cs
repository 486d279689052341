using System;
using Torlavex.AppBase;

namespace PDFConverter.Utils
{
    /// <summary>
    /// The app's analytics events, handed to the framework's analytics (AppManager.Current.Analysis).
    /// </summary>
    public static class BelviLixAnalysisManager
    {
        /// <summary>
        /// One custom event: its name, where it happened, the action and its state (Begin, Finish,
        /// Cancel ...) and any extra text.
        /// </summary>
        public static void TrackCustomEventReport(string eventName, string eventLocation, string eventActionType, string eventStatus = "", string extra = "")
        {
            AppManager.Current.Analysis.TrackCustomEvent(eventName, eventLocation, eventActionType, eventStatus, extra);
        }

        /// <summary>A visit to a VIP (purchase) entry: where, whether the user is VIP already, a flag and what it offers.</summary>
        public static void ReportEnterVip(string location, bool isVip, bool flag, string value)
        {
            TrackCustomEventReport("Enter_VIP", location, value, isVip ? "VIP" : "NotVIP", flag.ToString());
        }

        public static void ReportException(Exception exception)
        {
            AppManager.Current.Analysis.SendExceptionEvent(exception);
        }
    }
}
