/*
 * Manages the file list and output folder of a conversion binding model: adding files through an
 * open dialog or a drop, clearing the list, and choosing a custom folder. Picked and dropped paths
 * go through the same expansion. Plain files pass if their extension matches the conversion type.
 * Directories are walked level by level: each directory's files are taken in sorted order before
 * its subdirectories are queued, and reparse points, repeated directories and unreadable entries
 * are skipped. Matches are stored as full paths, and paths already in the list are skipped without
 * regard to case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using PDFConverter.Helper;
using PDFConverter.Models.OtherView;
using WinFormsDialogResult = System.Windows.Forms.DialogResult;
using WinFormsFolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace PDFConverter.Services.OtherView.FileManagement;

/// <summary>
/// Coordinates the dedicated-view file collection and output destination.
/// The binding model remains the direct view state; this service only owns
/// interactions and validation decisions that are shared by both views.
/// </summary>
public sealed class OtherConversionFileService<TBindingModel> : IOtherConversionFileService<TBindingModel>
    where TBindingModel : OtherConversionBindingModelBase
{
    /// <summary>
    /// The extensions include the leading dot because they are compared with the result of
    /// Path.GetExtension.
    /// </summary>
    private const string PdfExtension = ".pdf";
    private const string TxtExtension = ".txt";
    private const string OfdExtension = ".ofd";

    /// <summary>
    /// These are resource keys passed to ResourceHelper.LoadString, not filter strings.
    /// </summary>
    private const string PdfDialogFilterKey = "PdfFileFilter";
    private const string TxtDialogFilterKey = "TxtFileFilter";
    private const string OfdDialogFilterKey = "OfdFileFilter";

    /// <summary>
    /// Gets the process-wide service shared by both dedicated other views.
    /// </summary>
    public static OtherConversionFileService<TBindingModel> Instance { get; } = new OtherConversionFileService<TBindingModel>();

    /// <summary>
    /// Because the class is generic, each closed TBindingModel type gets its own Instance.
    /// </summary>
    private OtherConversionFileService()
    {
    }

    /// <inheritdoc />
    public bool CanAddFiles(TBindingModel bindingModel)
    {
        return true;
    }

    /// <inheritdoc />
    public bool CanClearFiles(TBindingModel bindingModel)
    {
        return bindingModel.Files.Count > 0;
    }

    /// <inheritdoc />
    public bool CanSelectOutputPath(TBindingModel bindingModel)
    {
        // The folder picker is enabled only when the custom output mode is on.
        return bindingModel.UseCustomOutputPath;
    }

    /// <inheritdoc />
    public void AddFiles(TBindingModel bindingModel)
    {
        var dialog = new OpenFileDialog
        {
            Filter = GetDialogFilter(bindingModel.Type),
            Multiselect = true
        };

        // ShowDialog returns a nullable bool, and only true continues; the chosen names then go
        // through the same filtering and duplicate check as dropped paths.
        if (dialog.ShowDialog() == true)
            AddDroppedFiles(bindingModel, dialog.FileNames);
    }

    /// <inheritdoc />
    public void AddDroppedFiles(TBindingModel bindingModel, IEnumerable<string> paths)
    {
        if (paths == null)
            throw new ArgumentNullException(nameof(paths));

        // An unknown conversion type throws here, before any file is added.
        var supportedExtension = GetSupportedExtension(bindingModel.Type);
        // The set starts with the current list, and it also catches a path repeated within the
        // same drop, because Add returns false for a second copy.
        var existingFilePaths = new HashSet<string>(
            bindingModel.Files.Select(file => file.FilePath),
            StringComparer.OrdinalIgnoreCase);

        foreach (var candidatePath in EnumerateSupportedFiles(paths, supportedExtension))
        {
            // Paths are normalized first, so relative and absolute spellings of the same file
            // dedupe to one entry.
            var fullPath = Path.GetFullPath(candidatePath);

            if (!existingFilePaths.Add(fullPath))
                continue;

            bindingModel.Files.Add(new OtherConversionFileModel(fullPath));
        }
    }

    /// <inheritdoc />
    public void ClearFiles(TBindingModel bindingModel)
    {
        bindingModel.Files.Clear();
    }

    /// <inheritdoc />
    public void SelectOutputPath(TBindingModel bindingModel)
    {
        using var dialog = new WinFormsFolderBrowserDialog();

        if (Directory.Exists(bindingModel.OutputPath))
            dialog.SelectedPath = bindingModel.OutputPath;

        if (dialog.ShowDialog() == WinFormsDialogResult.OK
            && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
            bindingModel.OutputPath = dialog.SelectedPath;
    }

    /// <summary>
    /// This is a lazy iterator, so folders are walked only as AddDroppedFiles consumes it. For
    /// example, dropping [a.pdf, Docs] yields a.pdf, then Docs' own files in sorted order, and then
    /// the files of Docs' subfolders.
    /// </summary>
    private static IEnumerable<string> EnumerateSupportedFiles(
        IEnumerable<string> paths,
        string supportedExtension)
    {
        // Keep the captured paths and their files/subdirectories in the original
        // drag order while streaming matches, without duplicating the input state.
        var pendingPaths = new Queue<string>(paths.Where(path => !string.IsNullOrWhiteSpace(path)));
        // Keys are full paths compared without case, so two spellings of one folder are visited
        // once.
        var visitedDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        while (pendingPaths.Count > 0)
        {
            var candidatePath = pendingPaths.Dequeue();

            if (File.Exists(candidatePath))
            {
                if (IsSupportedFile(candidatePath, supportedExtension))
                    yield return candidatePath;

                continue;
            }

            // A path that is neither an existing file nor a directory, such as one deleted after
            // the drop, is skipped.
            if (!Directory.Exists(candidatePath))
                continue;

            var fullDirectoryPath = Path.GetFullPath(candidatePath);

            // A crafted directory layout must not make drag-and-drop expansion
            // recurse forever or enqueue the same reparse target repeatedly.
            if (!visitedDirectories.Add(fullDirectoryPath))
                continue;

            foreach (var filePath in GetAccessibleFiles(fullDirectoryPath))
            {
                if (IsSupportedFile(filePath, supportedExtension))
                    yield return filePath;
            }

            foreach (var subdirectoryPath in GetAccessibleDirectories(fullDirectoryPath))
                pendingPaths.Enqueue(subdirectoryPath);
        }
    }

    /// <summary>
    /// ToArray forces the sort inside the try block, so any enumeration error is caught here and
    /// not in the caller.
    /// </summary>
    private static IEnumerable<string> GetAccessibleFiles(string directoryPath)
    {
        try
        {
            return Directory.GetFiles(directoryPath)
                .OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
        catch (UnauthorizedAccessException)
        {
            return Array.Empty<string>();
        }
        catch (IOException)
        {
            // A folder can disappear or become a network race between the
            // drop event and enumeration; skip that entry without aborting
            // the user's whole batch.
            return Array.Empty<string>();
        }
    }

    private static IEnumerable<string> GetAccessibleDirectories(string directoryPath)
    {
        try
        {
            // The Where and OrderBy steps also run inside the try block, because ToArray forces
            // them here.
            return Directory.GetDirectories(directoryPath)
                .Where(CanTraverseDirectory)
                .OrderBy(path => path, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
        catch (UnauthorizedAccessException)
        {
            return Array.Empty<string>();
        }
        catch (IOException)
        {
            // Keep the current level's files available when a nested folder
            // becomes unavailable after it was selected by the user.
            return Array.Empty<string>();
        }
    }

    private static bool CanTraverseDirectory(string directoryPath)
    {
        try
        {
            // Junctions and symbolic links are not walked, and a directory whose attributes cannot
            // be read is treated the same way.
            return (File.GetAttributes(directoryPath) & FileAttributes.ReparsePoint) == 0;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
        catch (IOException)
        {
            return false;
        }
    }

    private static bool IsSupportedFile(string filePath, string supportedExtension)
    {
        // The comparison ignores case, so "Report.PDF" matches ".pdf", but "report.pdf.bak" does
        // not.
        return Path.GetExtension(filePath).Equals(supportedExtension, StringComparison.OrdinalIgnoreCase);
    }

    private static string GetSupportedExtension(OtherConversionType type)
    {
        return type switch
        {
            OtherConversionType.PdfToImagePdf
                or OtherConversionType.PdfToVectorPdf => PdfExtension,
            OtherConversionType.TxtToPdf => TxtExtension,
            OtherConversionType.OfdToImage => OfdExtension,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// These cases mirror GetSupportedExtension, so the dialog offers exactly the files a drop
    /// would accept.
    /// </summary>
    private static string GetDialogFilter(OtherConversionType type)
    {
        return type switch
        {
            OtherConversionType.PdfToImagePdf
                or OtherConversionType.PdfToVectorPdf => ResourceHelper.LoadString(PdfDialogFilterKey),
            OtherConversionType.TxtToPdf => ResourceHelper.LoadString(TxtDialogFilterKey),
            OtherConversionType.OfdToImage => ResourceHelper.LoadString(OfdDialogFilterKey),
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }
}
