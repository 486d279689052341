using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using PDFConverter.Pdf.Net;
using PDFConverter.Pdf.Wpf.Controls;

namespace PDFConverter.ViewModels.PDFDoc;

/// <summary>
/// The editor's annotation list: one entry per annotation of the open document, by page.
/// </summary>
public class PDFAnnotationContextData : ObservableObject
{
    /// <summary>
    /// The editor the list belongs to; set once it has loaded.
    /// </summary>
    public PdfEditor PdfEditor { get; set; }

    public ObservableCollection<PDFAnnotationItem> AnnotItems { get; } = new ObservableCollection<PDFAnnotationItem>();

    /// <summary>
    /// Re-reads every page's annotations; no document leaves the list empty.
    /// </summary>
    public void UpdateAnnotCaches(PdfDocument document)
    {
        AnnotItems.Clear();
        if (document?.Pages == null)
        {
            return;
        }
        for (int pageIndex = 0; pageIndex < document.Pages.Count; pageIndex++)
        {
            int count = document.Pages[pageIndex].Annots.Count;
            for (int annotIndex = 0; annotIndex < count; annotIndex++)
            {
                AnnotItems.Add(new PDFAnnotationItem(pageIndex, annotIndex));
            }
        }
    }

    public void Clear()
    {
        AnnotItems.Clear();
        PdfEditor = null;
    }
}

/// <summary>
/// An annotation of the list: its page and its index on that page.
/// </summary>
public class PDFAnnotationItem
{
    public PDFAnnotationItem(int pageIndex, int annotIndex)
    {
        PageIndex = pageIndex;
        AnnotIndex = annotIndex;
    }

    public int PageIndex { get; }

    public int AnnotIndex { get; }
}
