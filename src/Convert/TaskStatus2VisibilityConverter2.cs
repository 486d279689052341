/*
 * Shows an element only when a task's ExecuteState matches the state selected by an integer
 * converter parameter, and collapses it otherwise. Parameter 0 selects Prepared, 1 to 3 select
 * Succeed, 4 selects Failed and 5 selects Executing.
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
    internal class TaskStatus2VisibilityConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            if (value == null)
            {
                return visibility;
            }
            // Parsed from the parameter's text, so XAML strings like "4" work; a non-integer
            // parameter leaves the element collapsed.
            if (!int.TryParse(parameter.ToString(), out int paraInt))
            {
                return visibility;
            }
            // Non-null values must be DisplayStatus; the explicit cast throws for any other type.
            DisplayStatus taskStatus = (DisplayStatus)value;
            switch (paraInt)
            {
                case 0:
                    if (taskStatus.ExecuteState == ExecuteState.Prepared)
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                case 1:
                case 2:
                    if (taskStatus.ExecuteState == ExecuteState.Succeed)
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                // Same test as cases 1 and 2, so parameters 1, 2 and 3 all behave alike.
                case 3:
                    if (taskStatus.ExecuteState == ExecuteState.Succeed)
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                case 4:
                    if (taskStatus.ExecuteState == ExecuteState.Failed)
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
                case 5:
                    if (taskStatus.ExecuteState == ExecuteState.Executing)
                    {
                        visibility = Visibility.Visible;
                    }
                    break;
            }
            // A parameter outside 0 to 5, such as 6 or -1, matches no case and keeps the initial
            // Collapsed.
            return visibility;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
