/*
 * Scroll viewer whose wheel handling scrolls through ScrollInfo and marks the event handled only
 * when an offset actually moved. This lets a wheel event that moved nothing keep bubbling to outer
 * scrollers. AreClose compares doubles with a tolerance that grows with their size.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFConverter.Controls
{
    public class HorizontalScrollViewer : ScrollViewer
    {
        private const double DBL_EPSILON = 2.220446049250313E-16;
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (e.Handled)
                return;
            if (ScrollInfo != null)
            {
                double beforeH = ScrollInfo.HorizontalOffset;
                double beforeV = ScrollInfo.VerticalOffset;
                if (e.Delta < 0)
                    ScrollInfo.MouseWheelDown();
                else
                    ScrollInfo.MouseWheelUp();
                // For example, at the end of the content MouseWheelDown leaves both offsets
                // unchanged, so Handled stays false.
                e.Handled = !AreClose(beforeH, ScrollInfo.HorizontalOffset)
                    || !AreClose(beforeV, ScrollInfo.VerticalOffset);
            }
        }

        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2) return true;
            // The tolerance grows with magnitude; for two values near 100 it is (100 + 100 + 10) ×
            // DBL_EPSILON ≈ 4.7e-14.
            double num = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DBL_EPSILON;
            double num2 = value1 - value2;
            return -num < num2 && num > num2;
        }
    }
}
