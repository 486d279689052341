using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.EditorPlugins;
using PDFConverter.Pdf.Enums;

namespace PDFConverter.ViewModels.PDFDoc;

/// <summary>
/// The editor's find-and-replace side bar, over the editor's search and replace plug-ins.
/// </summary>
public class FindAndReplaceViewModel : ObservableObject, IDisposable
{
    private PdfDocumentEditorViewModel _editor;

    private NewSearchTextPlugin _searchPlugin;

    private ReplaceTextPlugin _replacePlugin;

    private string _searchText;

    public string SearchText
    {
        get => _searchText;
        set => SetProperty(ref _searchText, value);
    }

    private string _replaceText;

    public string ReplaceText
    {
        get => _replaceText;
        set => SetProperty(ref _replaceText, value);
    }

    private bool _matchCase;

    public bool MatchCase
    {
        get => _matchCase;
        set => SetProperty(ref _matchCase, value);
    }

    /// <summary>
    /// The matches of the last search, page by page.
    /// </summary>
    public ObservableCollection<SearchTextResult> Results { get; } = new ObservableCollection<SearchTextResult>();

    private SearchTextResult _selectedResult;

    /// <summary>
    /// Choosing a match shows its page.
    /// </summary>
    public SearchTextResult SelectedResult
    {
        get => _selectedResult;
        set
        {
            if (SetProperty(ref _selectedResult, value) && value != null)
            {
                _searchPlugin?.GoTo(value);
            }
        }
    }

    private RelayCommand _searchCommand;

    public RelayCommand SearchCommand => _searchCommand ??= new RelayCommand(Search);

    private RelayCommand _replaceCommand;

    public RelayCommand ReplaceCommand => _replaceCommand ??= new RelayCommand(Replace);

    private RelayCommand _replaceAllCommand;

    public RelayCommand ReplaceAllCommand => _replaceAllCommand ??= new RelayCommand(ReplaceAll);

    public void SetPDFEditor(PdfDocumentEditorViewModel editor)
    {
        _editor = editor;
    }

    /// <summary>
    /// Either plug-in may be missing: then that part of the bar does nothing.
    /// </summary>
    public void SetSearchPlugin(NewSearchTextPlugin searchPlugin, ReplaceTextPlugin replacePlugin)
    {
        _searchPlugin = searchPlugin;
        _replacePlugin = replacePlugin;
    }

    private void Search()
    {
        Results.Clear();
        if (_searchPlugin == null)
        {
            return;
        }
        foreach (var result in _searchPlugin.Search(SearchText, MatchCase ? FindFlags.MatchCase : FindFlags.None))
        {
            Results.Add(result);
        }
    }

    /// <summary>
    /// Replaces the selected match, then searches again (the page's text has moved).
    /// </summary>
    private void Replace()
    {
        if (_replacePlugin == null || SelectedResult == null)
        {
            return;
        }
        _replacePlugin.Replace(SelectedResult, ReplaceText ?? string.Empty);
        Search();
    }

    /// <summary>
    /// Replaces the matches from the last one back, so the earlier ones keep their place on the page.
    /// </summary>
    private void ReplaceAll()
    {
        if (_replacePlugin == null)
        {
            return;
        }
        Search();
        for (int i = Results.Count - 1; i >= 0; i--)
        {
            _replacePlugin.Replace(Results[i], ReplaceText ?? string.Empty);
        }
        Search();
    }

    /// <summary>
    /// Forgets the last search (another document was opened).
    /// </summary>
    public void Reset()
    {
        _selectedResult = null;
        OnPropertyChanged(nameof(SelectedResult));
        Results.Clear();
        SearchText = string.Empty;
        ReplaceText = string.Empty;
    }

    public void Dispose()
    {
        Results.Clear();
        _editor = null;
        _searchPlugin = null;
        _replacePlugin = null;
    }
}
