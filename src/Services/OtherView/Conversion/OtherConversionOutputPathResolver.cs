using System;
using System.IO;
using PDFConverter.Models.OtherView;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Resolves final sibling and custom-folder destinations without changing the
/// source basename, using numbered suffixes only for collisions.
/// </summary>
public sealed class OtherConversionOutputPathResolver : IOtherConversionOutputPathResolver
{
    private const string PdfExtension = ".pdf";
    private const string PngExtension = ".png";

    /// <summary>
    /// The first collision becomes "name (1).ext".
    /// </summary>
    private const int FirstDuplicateIndex = 1;
    private const string DuplicateFileNameFormat = "{0} ({1}){2}";

    /// <summary>
    /// Gets the process-wide resolver used by the dedicated views.
    /// </summary>
    public static OtherConversionOutputPathResolver Instance { get; } = new OtherConversionOutputPathResolver();

    private OtherConversionOutputPathResolver()
    {
    }

    /// <inheritdoc />
    public string ResolveOutputPath(
        OtherConversionBindingModelBase bindingModel,
        OtherConversionFileModel file)
    {
        if (bindingModel == null)
            throw new ArgumentNullException(nameof(bindingModel));

        if (file == null)
            throw new ArgumentNullException(nameof(file));

        var sourceDirectory = Path.GetDirectoryName(file.FilePath);
        // The source folder is used only when it can be determined; otherwise the chosen output
        // folder applies.
        var outputDirectory = bindingModel.UseOriginalOutputPath && !string.IsNullOrWhiteSpace(sourceDirectory)
            ? sourceDirectory
            : bindingModel.OutputPath;

        // Fails the row when neither folder is available.
        if (string.IsNullOrWhiteSpace(outputDirectory))
            throw new InvalidOperationException("Output directory cannot be empty.");

        // Uses FileName, not FilePath, for the base name, so the destination folder always comes
        // from outputDirectory.
        var sourceFileNameWithoutExtension = Path.GetFileNameWithoutExtension(file.FileName);
        var outputExtension = GetOutputExtension(bindingModel.Type);
        var outputPath = Path.Combine(outputDirectory, sourceFileNameWithoutExtension + outputExtension);
        var sourceFullPath = Path.GetFullPath(file.FilePath);
        var duplicateIndex = FirstDuplicateIndex;

        // Preserve the same basename whenever possible. Never use the input
        // path as the destination; a successful write would hide the fact that
        // the original file was overwritten.
        while (File.Exists(outputPath)
            || Path.GetFullPath(outputPath).Equals(sourceFullPath, StringComparison.OrdinalIgnoreCase))
        {
            var duplicateFileName = string.Format(
                DuplicateFileNameFormat,
                sourceFileNameWithoutExtension,
                duplicateIndex,
                outputExtension);

            outputPath = Path.Combine(outputDirectory, duplicateFileName);
            duplicateIndex++;
        }

        // The name is only free at the time of this check; writers must still refuse to replace an
        // existing file.
        return Path.GetFullPath(outputPath);
    }

    private static string GetOutputExtension(OtherConversionType type)
    {
        return type switch
        {
            OtherConversionType.PdfToImagePdf
                or OtherConversionType.PdfToVectorPdf
                or OtherConversionType.TxtToPdf => PdfExtension,
            OtherConversionType.OfdToImage => PngExtension,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }
}
