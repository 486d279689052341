/*
 * Window that, once loaded, gives a VipOverseasEditionViewModel in its DataContext a reference to
 * itself and its Close method, so the view model can refer to and close the window.
 */
using PDFConverter.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// VipOverseasEditionView.xaml 的交互逻辑
    /// </summary>
    public partial class VipOverseasEditionView : Window
    {
        public VipOverseasEditionView()
        {
            InitializeComponent();
            Loaded += VipOverseasEditionView_Loaded;
        }

        /// <summary>
        /// Runs on Loaded so the DataContext is checked after it has been set; any other
        /// DataContext type is left untouched and gets no close action.
        /// </summary>
        private void VipOverseasEditionView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is VipOverseasEditionViewModel vm)
            {
                vm.ParentWindow = this; // 设置父窗体
                vm.CloseAction = Close;
            }
        }
    }
}
