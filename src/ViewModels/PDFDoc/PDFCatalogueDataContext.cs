using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFConverter.ViewModels.PDFDoc;

/// <summary>
/// The editor's catalogue (bookmark tree). The editor fills the collection from the document's
/// bookmarks and scrolls to the destination of SelectedItem when it changes.
/// </summary>
public class PDFCatalogueDataContext : ObservableObject
{
    public ObservableCollection<PDFCatalogueItem> PDFCatalogueItemCollection { get; } = new ObservableCollection<PDFCatalogueItem>();

    private PDFCatalogueItem _selectedItem;

    public PDFCatalogueItem SelectedItem
    {
        get => _selectedItem;
        set => SetProperty(ref _selectedItem, value);
    }
}

/// <summary>
/// One node of the catalogue: its caption, the bookmark it stands for and its child nodes
/// (null when it has none).
/// </summary>
public class PDFCatalogueItem : ObservableObject
{
    public string Title { get; set; }

    public object DataItem { get; set; }

    public ObservableCollection<PDFCatalogueItem> Children { get; set; }
}
