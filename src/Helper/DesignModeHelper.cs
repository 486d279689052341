/*
 * Reports whether code is running inside a visual designer by asking WPF's designer properties
 * about a freshly created dependency object.
 */
using System.ComponentModel;
using System.Windows;

namespace PDFConverter.Helper
{
    /// <summary>
    ///  设计模式帮助
    /// </summary>
    internal static class DesignModeHelper
    {
        /// <summary>
        /// 是否为设计时模式
        /// </summary>
        public static bool IsInDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }
    }
}
