using System.Collections.Generic;
using PDFConverter.Helper;
using PDFConverter.Models.OtherView;

namespace PDFConverter.Services.OtherView;

/// <summary>
/// The "other" page's conversions: PDF to image PDF, PDF to vector PDF and OFD to image. TXT to PDF
/// lives on the to-PDF page and is not listed here.
/// </summary>
public sealed class OtherConversionCatalogService : IOtherConversionCatalogService
{
    /// <summary>
    /// A new list on every call, with titles in the current language.
    /// </summary>
    public IReadOnlyList<OtherConversionItemModel> GetConversionItems()
    {
        return new[]
        {
            CreateItem(OtherConversionType.PdfToImagePdf, "OtherPdfToImagePdf", "NavPdfToImagePdf"),
            CreateItem(OtherConversionType.PdfToVectorPdf, "OtherPdfToVectorPdf", "NavPdfToVectorPdf"),
            CreateItem(OtherConversionType.OfdToImage, "OtherOfdToImage", "NavOfdToImage")
        };
    }

    private static OtherConversionItemModel CreateItem(OtherConversionType type, string titleResourceKey, string iconName)
    {
        return new OtherConversionItemModel
        {
            Type = type,
            TitleResourceKey = titleResourceKey,
            Title = LanguageHelper.GetValue(titleResourceKey),
            NavigationIconSource = OtherConversionResourcePath.GetImagePath(iconName + ".png"),
            SelectedNavigationIconSource = OtherConversionResourcePath.GetImagePath(iconName + "Selected.png")
        };
    }
}
