using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Runs one conversion type over the files a workspace hands it.
/// </summary>
public interface IOtherConversionExecutor<TBindingModel>
    where TBindingModel : OtherConversionBindingModelBase
{
    /// <summary>
    /// True when the binding model has at least one selected file.
    /// </summary>
    bool CanExecute(TBindingModel bindingModel);

    /// <summary>
    /// Converts the files one after another, reporting each row's progress and state.
    /// </summary>
    Task<OtherConversionBatchResult> ExecuteAsync(
        TBindingModel bindingModel,
        IReadOnlyList<OtherConversionFileModel> files,
        IProgress<OtherConversionProgress> progress,
        CancellationToken cancellationToken);
}
