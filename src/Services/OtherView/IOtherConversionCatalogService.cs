using System.Collections.Generic;
using PDFConverter.Models.OtherView;

namespace PDFConverter.Services.OtherView;

/// <summary>
/// Lists the conversions of the "other" page in the order the page shows them.
/// </summary>
public interface IOtherConversionCatalogService
{
    IReadOnlyList<OtherConversionItemModel> GetConversionItems();
}
