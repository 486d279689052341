/*
 * Returns a hex colour string for a task's DisplayStatus in two passes: the load state sets a
 * first value, then any matched execute state replaces it. Null input, or states with no case in
 * either switch, keep the initial string.
 */
using PDFConverter.Enums;
using PDFConverter.Models;
using System;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 任务状态颜色转换器
    /// </summary>
    internal class TaskStatus2ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = "#00000000";
            if (value == null)
            {
                return result;
            }
            DisplayStatus taskStatus = (DisplayStatus)value;
            switch (taskStatus.LoadState)
            {
                case LoadState.Loading:
                    result = "#9a9b9b";
                    break;
                case LoadState.Loaded:
                    result = "#3977e8";
                    break;
                case LoadState.Failed:
                    result = "#FF0000";
                    break;
                // ReadFailure uses the same string as Loading.
                case LoadState.ReadFailure:
                    {
                        result = "#9a9b9b";
                        break;
                    }
                default:
                    break;
            }
            switch (taskStatus.ExecuteState)
            {
                case ExecuteState.Prepared:
                    // Needed because this switch would otherwise overwrite the load-failed string.
                    // With LoadState Failed and ExecuteState Prepared the failure string stays,
                    // while Loaded with Prepared gives the same string as Loaded.
                    if (taskStatus.LoadState == LoadState.Failed)
                    {
                        result = "#FF0000";
                    }
                    else
                    {
                        result = "#3977e8";
                    }
                    break;
                case ExecuteState.Waiting:
                    result = "#9a9b9b";
                    break;
                case ExecuteState.Executing:
                    result = "#3977e8";
                    break;
                // Executing and Succeed share the string used for Loaded, so the colour alone does
                // not tell them apart.
                case ExecuteState.Succeed:
                    result = "#3977e8";
                    break;
                case ExecuteState.Failed:
                    result = "#FF0000";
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
