/*
 * Declares an empty generic class in the view-model namespace. It has no members, and the imported
 * namespaces go unused.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using HandyControl.Data;

namespace PDFConverter.ViewModel
{
    public class AsyncObservableCollection<T>
    {

    }
}
