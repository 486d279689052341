/*
 * Chooses which of the bound values to display as a task's error text, keyed on the DisplayStatus
 * that must come last in the multi-binding.
 */
using PDFConverter.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 任务状态转文本转换器
    /// </summary>
    internal class TaskPDFMoreParmaConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If the last value is missing or not a DisplayStatus, the as cast gives null and
            // nothing is shown.
            DisplayStatus taskStatus = values.LastOrDefault() as DisplayStatus;
            if (taskStatus == null)
            {
                return string.Empty;
            }
            if (taskStatus.LoadState == LoadState.Failed)
            {
                // A load failure takes precedence over an execute failure and reads the second
                // value, so the binding must supply at least two values.
                return values[1];
            }
            if (taskStatus.ExecuteState == ExecuteState.Failed)
            {
                return values.First();
            }
            return string.Empty;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
    }
}
