/*
 * Observable model for one editor tab, holding its header, home-page flag, user control and view
 * model so bindings update when any of these change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Controls;



namespace PDFConverter.Models.EditorModels
{
    public class EditorPageModel : ObservableObject
    {
        private bool isHomePage;
        private string? header;
        private UserControl? tabItemUserControl;
        private ObservableObject? tabItemViewModel;

        /// <summary>
        /// A plain public field, not a property, so assigning it raises no change notification and
        /// bindings to it do not refresh.
        /// </summary>
        public string? FilePath;
        public bool IsHomePage
        {
            get => isHomePage;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            set => SetProperty(ref isHomePage, value);
        }
        public string? Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }
        public UserControl? TabItemUserControl
        {
            get => tabItemUserControl;
            set => SetProperty(ref tabItemUserControl, value);
        }

        public ObservableObject? TabItemViewModel
        {
            get => tabItemViewModel;
            set => SetProperty(ref tabItemViewModel, value);
        }
    }
}
