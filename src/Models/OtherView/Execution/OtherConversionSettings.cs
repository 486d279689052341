/*
 * Settings objects passed to conversions: an empty singleton for conversions without options, and
 * one holding quality and black-and-white choices.
 */
namespace PDFConverter.Models.OtherView.Execution;

public sealed class OtherConversionNoSettings
{
    /// <summary>
    /// Private, so Instance is the only object of this type.
    /// </summary>
    private OtherConversionNoSettings()
    {
    }

    public static OtherConversionNoSettings Instance { get; } = new();
}

public sealed class PdfToImagePdfConversionSettings
{
    public PdfToImagePdfConversionSettings(int outputQuality,bool convertToBlackWhite)
    {
        OutputQuality = outputQuality;
        ConvertToBlackWhite = convertToBlackWhite;
    }

    public int OutputQuality { get; }

    public bool ConvertToBlackWhite { get; }
}
