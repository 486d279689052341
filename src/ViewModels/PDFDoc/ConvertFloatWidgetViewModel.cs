using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFConverter.ViewModels.PDFDoc;

/// <summary>
/// The editor's floating convert button: it converts the PDF of the editor that last took it.
/// </summary>
public class ConvertFloatWidgetViewModel : ObservableObject
{
    private PdfDocumentEditorViewModel _owner;

    private string _pdfPath;

    public string PDFPath
    {
        get => _pdfPath;
        private set => SetProperty(ref _pdfPath, value);
    }

    /// <summary>
    /// The editor whose document is shown hands its path over when it loads.
    /// </summary>
    public void SetPDFPath(PdfDocumentEditorViewModel editor)
    {
        _owner = editor;
        PDFPath = editor?.PdfFilePath;
    }

    /// <summary>
    /// Only the editor that set the path clears it: a closing tab leaves another tab's path alone.
    /// </summary>
    public void ClearPDFPath(PdfDocumentEditorViewModel editor)
    {
        if (!ReferenceEquals(_owner, editor))
        {
            return;
        }
        _owner = null;
        PDFPath = null;
    }
}
