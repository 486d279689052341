using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// One row of a reason or message list (the feedback dialog's reasons, the toast window's
    /// messages): its name, its text and whether the user ticked it.
    /// </summary>
    public class LimitDataModel : ObservableObject
    {
        private string name;
        private string contents;
        private bool isSeleItem;

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Contents
        {
            get => contents;
            set => SetProperty(ref contents, value);
        }

        public bool IsSeleItem
        {
            get => isSeleItem;
            set => SetProperty(ref isSeleItem, value);
        }
    }
}
