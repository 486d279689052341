using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Helper;

namespace PDFConverter.ViewModels
{
    /// <summary>
    /// The file association tip: once shown (its view's Loaded), the per-user flag that the
    /// association was offered is set, as FileAssociationHelper keeps it.
    /// </summary>
    public partial class TipFileAssociationViewModel : ObservableObject
    {
        [RelayCommand]
        private void Loaded()
        {
            FileAssociationHelper.Start();
        }
    }
}
