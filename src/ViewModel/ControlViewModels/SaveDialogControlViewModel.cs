using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFConverter.ViewModel.ControlViewModels
{
    /// <summary>
    /// Registered by the view model locator; nothing else uses it yet.
    /// </summary>
    public class SaveDialogControlViewModel : ObservableObject
    {
    }
}
