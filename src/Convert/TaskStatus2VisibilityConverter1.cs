/*
 * Toggles an element on whether a task is executing, with the converter parameter choosing the
 * sense. A parameter of 0 shows it only while executing; any other integer shows it at all other
 * times.
 */
using PDFConverter.Enums;
using PDFConverter.Models;
using System;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.Convert
{
    /// <summary>
    /// 任务状态 可见性
    /// </summary>
    internal class TaskStatus2VisibilityConverter1 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            if (value == null)
            {
                return visibility;
            }
            // The parameter is parsed from its text, so both the string "0" from XAML and a boxed
            // 0 work. A non-integer parameter collapses the element regardless of state.
            if (!int.TryParse(parameter.ToString(), out int paraInt))
            {
                return visibility;
            }
            DisplayStatus taskStatus = (DisplayStatus)value;
            if (paraInt == 0)
            {
                if (taskStatus.ExecuteState == ExecuteState.Executing)
                {
                    visibility = Visibility.Visible;
                }
                else
                {
                    visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Inverse of the branch above, so two elements bound with parameters 0 and 1 are
                // never visible together.
                if (taskStatus.ExecuteState == ExecuteState.Executing)
                {
                    visibility = Visibility.Collapsed;
                }
                else
                {
                    visibility = Visibility.Visible;
                }
            }
            return visibility;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
