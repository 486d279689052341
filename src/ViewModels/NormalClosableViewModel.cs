using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using System;

namespace PDFConverter.ViewModels
{
    /// <summary>
    /// A dialog that has nothing to answer but its close (the contact view): CloseCommand closes it
    /// and the result stays false.
    /// </summary>
    public partial class NormalClosableViewModel : ObservableObject, IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }
    }
}
