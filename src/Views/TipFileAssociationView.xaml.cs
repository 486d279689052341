/*
 * Code-behind that runs its view model's loaded command once the view is loaded.
 */
using PDFConverter.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PDFConverter.Views
{
    /// <summary>
    /// TipFileAssociationView.xaml 的交互逻辑
    /// </summary>
    public partial class TipFileAssociationView : UserControl
    {
        public TipFileAssociationView()
        {
            InitializeComponent();
            Loaded += TipFileAssociationView_Loaded;
        }

        /// <summary>
        /// Requires the DataContext to be a TipFileAssociationViewModel by load time; with any
        /// other value the as-cast yields null and the call throws.
        /// </summary>
        private void TipFileAssociationView_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as TipFileAssociationViewModel).LoadedCommand.Execute(null);
        }
    }
}
