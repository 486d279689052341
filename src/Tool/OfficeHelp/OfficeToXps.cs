// Stand-in for the Office-to-XPS preview conversion, which needs Microsoft Office's own renderer:
// no served package renders Office files, so every conversion reports that it is not available
// and the preview falls back to opening the file with its own program.
using System.Threading.Tasks;

namespace PDFConverter.Tool.OfficeHelp
{
    public enum ConversionResult
    {
        Succeeded,
        OfficeNotAvailable,
    }

    public static class OfficeToXps
    {
        /// <summary>
        /// Would write the XPS rendering of the Office file to xpsPath; here no Office renderer exists.
        /// </summary>
        public static Task<ConversionResult> ConvertToXps(string officeFilePath, ref string xpsPath)
        {
            return Task.FromResult(ConversionResult.OfficeNotAvailable);
        }
    }
}
