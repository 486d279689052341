/*
 * Color picker that, once its template is applied, collapses the template's PART_ButtonDropper
 * toggle; templates without that part are left unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;

namespace PDFConverter.Controls
{
    public class HcColorPickerEx : ColorPicker
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (GetTemplateChild("PART_ButtonDropper") is System.Windows.Controls.Primitives.ToggleButton t)
                t.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
