/*
 * Code-behind for a task list title control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace PDFConverter.Views
{
    public partial class PDFTaskListTitleControl : UserControl
    {
        public PDFTaskListTitleControl()
        {
            InitializeComponent();
        }
    }
}
