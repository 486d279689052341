/*
 * Declares the file list and output folder actions of one workspace, each action paired with a Can
 * check that takes the same binding model.
 */
using System.Collections.Generic;
using PDFConverter.Models.OtherView;

namespace PDFConverter.Services.OtherView.FileManagement;

/// <summary>
/// File list and output folder interactions of one workspace.
/// </summary>
public interface IOtherConversionFileService<TBindingModel>
    where TBindingModel : OtherConversionBindingModelBase
{
    bool CanAddFiles(TBindingModel bindingModel);

    bool CanClearFiles(TBindingModel bindingModel);

    bool CanSelectOutputPath(TBindingModel bindingModel);

    void AddFiles(TBindingModel bindingModel);

    /// <summary>
    /// Takes its paths from the caller, while AddFiles gets no paths passed in.
    /// </summary>
    void AddDroppedFiles(TBindingModel bindingModel, IEnumerable<string> paths);

    void ClearFiles(TBindingModel bindingModel);

    void SelectOutputPath(TBindingModel bindingModel);
}
