/*
 * One file's conversion job: source and output paths, the kind of conversion, its status, progress
 * and any error text, bound to the UI.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace PDFConverter.Models
{
    public partial class ConversionTask : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a public property from each field that raises change notifications
        /// when the value changes.
        /// </summary>
        [ObservableProperty]
        private string _fileName = string.Empty;

        [ObservableProperty]
        private string _sourcePath = string.Empty;

        [ObservableProperty]
        private string _outputPath = string.Empty;

        [ObservableProperty]
        private ConversionType _conversionType;

        [ObservableProperty]
        private ConversionStatus _status;

        /// <summary>
        /// Stored as a plain int, with no range check.
        /// </summary>
        [ObservableProperty]
        private int _progress;

        /// <summary>
        /// Empty until a converter records a failure reason.
        /// </summary>
        [ObservableProperty]
        private string _errorMessage = string.Empty;
    }
}
