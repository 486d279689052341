using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PDFConverter.Pdf;

/// <summary>
/// A list the engine hands out that its callers can read but not change (text rectangles, bookmarks).
/// </summary>
public class ReadOnlyList<T> : ReadOnlyCollection<T>
{
    public ReadOnlyList(IList<T> list) : base(list)
    {
    }
}
