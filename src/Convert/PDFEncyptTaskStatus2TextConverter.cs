/*
 * Produces the localized status text for an encryption task from a DisplayStatus. It first picks a
 * text from the load state, then lets a matched execute state replace it. Both lookups go through
 * LanguageHelper with fixed resource keys, and a null input gives an empty string.
 */
using PDFConverter.Enums;
using PDFConverter.Models;
using System;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 加密页面任务状态转文本转换器
    /// </summary>
    internal class PDFEncyptTaskStatus2TextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = "";
            if (value == null)
            {
                return result;
            }
            // Non-null values must be DisplayStatus; the explicit cast throws for any other type.
            DisplayStatus taskStatus = (DisplayStatus)value;
            switch (taskStatus.LoadState)
            {
                case LoadState.Loading:
                    result = Helper.LanguageHelper.GetValue("TaskStatusLoading");
                    break;
                case LoadState.Loaded:
                    result = Helper.LanguageHelper.GetValue("TaskStatusLoaded");
                    break;
                case LoadState.Failed:
                    result = Helper.LanguageHelper.GetValue("TaskStatusLoadFailed");
                    break;
                // A read failure shows the same loaded text as Loaded, not the load-failed text.
                case LoadState.ReadFailure:
                    {
                        result = Helper.LanguageHelper.GetValue("TaskStatusLoaded");
                        break;
                    }
                default:
                    break;
            }
            // Runs after the load switch, so any matched execute state overwrites the load-based
            // text; for example, Loading with Executing shows the processing text. Prepared here
            // replaces even a load-failed text with the loaded text.
            switch (taskStatus.ExecuteState)
            {
                case ExecuteState.Prepared:
                    result = Helper.LanguageHelper.GetValue("TaskStatusLoaded");
                    break;
                case ExecuteState.Waiting:
                    result = Helper.LanguageHelper.GetValue("TaskStatusWaiting");
                    break;
                case ExecuteState.Executing:
                    result = Helper.LanguageHelper.GetValue("TaskStatusProcessing");
                    break;
                // Success always maps to the encryption-completed key, because no parameter is
                // consulted, unlike in the general status text converter.
                case ExecuteState.Succeed:
                    result = Helper.LanguageHelper.GetValue("TaskStatusEncryptionCompleted");
                    break;
                case ExecuteState.Failed:
                    result = Helper.LanguageHelper.GetValue("TaskStatusFailed");
                    break;
                default:
                    break;
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
