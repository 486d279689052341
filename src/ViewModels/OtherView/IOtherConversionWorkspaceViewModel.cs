using System.Collections.Generic;
using PDFConverter.Models.OtherView;

namespace PDFConverter.ViewModels.OtherView
{
    /// <summary>
    /// One workspace of the "other" page, as the page's root view model selects and feeds it.
    /// </summary>
    public interface IOtherConversionWorkspaceViewModel
    {
        OtherConversionType Type { get; }

        OtherConversionBindingModelBase BindingModel { get; }

        void AddDroppedFiles(IEnumerable<string> paths);
    }
}
