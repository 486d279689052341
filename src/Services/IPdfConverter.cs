/*
 * Contract each converter implements: the input extensions it accepts, its output extension, and
 * an async conversion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PDFConverter.Models;

namespace PDFConverter.Services
{
    public interface IPdfConverter
    {
        /// <summary>
        /// Returns false on a handled failure; progress reports are integer values.
        /// </summary>
        Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null, CancellationToken cancellationToken = default);
        string[] SupportedInputExtensions { get; }
        string OutputExtension { get; }
        ConversionType ConversionType { get; }
    }
}
