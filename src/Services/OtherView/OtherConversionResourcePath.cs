namespace PDFConverter.Services.OtherView;

/// <summary>
/// Builds the pack URIs of the images the "other" page shows (previews and navigation icons).
/// </summary>
public static class OtherConversionResourcePath
{
    private const string ImageFolderUri = "pack://application:,,,/PDFConverter;component/Images/OtherView/";

    /// <summary>
    /// For example, "PreviewOfdToPdf.png" gives
    /// "pack://application:,,,/PDFConverter;component/Images/OtherView/PreviewOfdToPdf.png".
    /// </summary>
    public static string GetImagePath(string imageName)
    {
        return ImageFolderUri + imageName;
    }
}
