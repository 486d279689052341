/*
 * Reports whether a task has reached a loaded state: true for Loaded and ReadFailure, false for
 * Loading, Failed, null input and any other load state.
 */
using PDFConverter.Enums;
using PDFConverter.Models;
using System;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 任务状态 是否已加载
    /// </summary>
    internal class TaskStatus2BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }
            // Non-null values must be DisplayStatus; the cast throws otherwise.
            DisplayStatus taskStatus = (DisplayStatus)value;
            // Starts false, so a load state without a case stays false.
            bool result = false;
            switch (taskStatus.LoadState)
            {
                case LoadState.Loading:
                    result = false;
                    break;
                case LoadState.Failed:
                    result = false;
                    break;
                case LoadState.Loaded:
                    result = true;
                    break;
                // ReadFailure counts as loaded, matching the text converters that show the loaded
                // text for it.
                case LoadState.ReadFailure:
                    result = true;
                    break;
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
    }
}
