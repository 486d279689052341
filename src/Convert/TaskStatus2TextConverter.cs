/*
 * Builds the localized status text for any task from a DisplayStatus, with an optional ConvertType
 * converter parameter that picks the wording on success. The load state gives a first text, and a
 * matched execute state then replaces it. All text comes from LanguageHelper by fixed resource
 * key, and a null value yields an empty string.
 */
using PDFConverter.Enums;
using PDFConverter.Models;
using System;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 任务状态转文本转换器
    /// </summary>
    internal class TaskStatus2TextConverter : IValueConverter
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
                case LoadState.ReadFailure:
                    {
                        // ReadFailure reports the loaded text, the same as Loaded.
                        result = Helper.LanguageHelper.GetValue("TaskStatusLoaded");
                        break;
                    }
                default:
                    break;
            }
            // Evaluated after the load switch so that an execute state overrides it; Loading with
            // Waiting, for example, ends up showing the waiting text.
            switch (taskStatus.ExecuteState)
            {
                case ExecuteState.Prepared:
                    // Without this check, a Prepared task whose load failed would be shown as
                    // loaded, since this switch runs second.
                    if (taskStatus.LoadState == LoadState.Failed)
                    {
                        result = Helper.LanguageHelper.GetValue("TaskStatusLoadFailed");
                    }
                    else
                    {
                        result = Helper.LanguageHelper.GetValue("TaskStatusLoaded");
                    }
                    break;
                case ExecuteState.Waiting:
                    result = Helper.LanguageHelper.GetValue("TaskStatusWaiting");
                    break;
                case ExecuteState.Executing:
                    result = Helper.LanguageHelper.GetValue("TaskStatusProcessing");
                    break;
                case ExecuteState.Succeed:
                    // The pattern match only succeeds for a boxed ConvertType. A parameter given
                    // in XAML as plain text such as "PDFSplit" is a string, so it fails the match
                    // and falls to the generic completed text.
                    if (parameter is ConvertType ct)
                    {
                        if (ct == ConvertType.PDFSplit)
                        {
                            result = Helper.LanguageHelper.GetValue("TaskStatusSplitCompleted");
                        }
                        else if (ct == ConvertType.PDFEncrypt)
                        {
                            result = Helper.LanguageHelper.GetValue("TaskStatusEncryptionCompleted");
                        }
                        else if (ct == ConvertType.PDFDecrypt)
                        {
                            result = Helper.LanguageHelper.GetValue("TaskStatusDecryptionCompleted");
                        }
                        else
                        {
                            // Any other tool, for example PDF2Word, gets the generic completed
                            // text.
                            result = Helper.LanguageHelper.GetValue("TaskStatusCompleted");
                        }
                    }
                    else
                    {
                        result = Helper.LanguageHelper.GetValue("TaskStatusCompleted");
                    }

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
