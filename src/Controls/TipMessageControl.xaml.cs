/*
 * Code-behind for a UserControl whose look and behavior are defined entirely in its XAML; the
 * constructor only calls InitializeComponent, which loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Controls
{
    /// <summary>
    /// -----------------------------------------------------------------------------
    /// Project	    : PDFConverter
    /// Class	    : TipMessageControl
    /// 
    /// -----------------------------------------------------------------------------
    /// <summary>
    /// 提示控件的前后台交互逻辑
    /// </summary>
    public partial class TipMessageControl : UserControl
    {
        public TipMessageControl()
        {
            InitializeComponent();
        }
    }
}
