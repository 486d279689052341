/*
 * Code-behind for a contact view that builds its XAML content and binds it to a closable view
 * model.
 */
using System.Windows;

namespace PDFConverter.View
{
    /// <summary>
    /// ContactUsView.xaml 的交互逻辑
    /// </summary>
    public partial class ContactUsView : System.Windows.Controls.UserControl
    {
        public ContactUsView()
        {
            InitializeComponent();
            // Each view instance gets its own new view model.
            this.DataContext = new ViewModels.NormalClosableViewModel();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
