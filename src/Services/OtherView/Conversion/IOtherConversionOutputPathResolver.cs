using PDFConverter.Models.OtherView;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Chooses the destination file of one source file.
/// </summary>
public interface IOtherConversionOutputPathResolver
{
    string ResolveOutputPath(OtherConversionBindingModelBase bindingModel, OtherConversionFileModel file);
}
