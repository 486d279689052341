/*
 * Holds the immutable inputs and outputs of a batch conversion. An OtherConversionFileRequest
 * names one source file and its output path. An OtherConversionBatchResult gathers the per-file
 * results once the batch has finished, along with whether it was canceled. Its two counts are
 * recomputed by scanning the results on every read. A file in any state other than succeeded or
 * failed counts in neither, so SucceededCount plus FailedCount can be less than FileResults.Count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PDFConverter.Models.OtherView.Execution
{
    /// <summary>
    /// 一次批量转换请求对应的结构化执行结果。
    /// </summary>
    public sealed class OtherConversionBatchResult
    {
        /// <summary>
        /// 使用已经执行完成的文件结果构造批量结果。
        /// </summary>
        public OtherConversionBatchResult(
            IEnumerable<OtherConversionFileResult> fileResults,
            bool wasCanceled)
        {
            // A null sequence is rejected at once, so FileResults is never null; an empty sequence
            // gives an empty result with both counts at 0.
            if (fileResults == null)
            {
                throw new ArgumentNullException(nameof(fileResults));
            }

            // ToArray copies the sequence once, so later changes to the caller's collection do not
            // alter this result, and a lazy query is enumerated only here.
            FileResults = fileResults.ToArray();
            WasCanceled = wasCanceled;
        }

        /// <summary>
        /// 批量执行中每个文件的结果集合。
        /// </summary>
        public IReadOnlyList<OtherConversionFileResult> FileResults { get; }

        /// <summary>
        /// 表示批量执行过程是否收到取消请求。
        /// </summary>
        public bool WasCanceled { get; }

        /// <summary>
        /// 转换成功的文件数量。
        /// </summary>
        public int SucceededCount =>
            FileResults.Count(result => result.State == OtherConversionExecutionState.Succeeded);

        /// <summary>
        /// 转换失败的文件数量。
        /// </summary>
        public int FailedCount =>
            FileResults.Count(result => result.State == OtherConversionExecutionState.Failed);
    }

    /// <summary>
    /// 传入转换后端的单个文件请求不可变模型。
    /// </summary>
    public sealed class OtherConversionFileRequest
    {
        /// <summary>
        /// 使用源文件完整路径和当前文件输出路径构造请求。
        /// </summary>
        public OtherConversionFileRequest(string sourcePath, string outputPath)
        {
            // Null, empty and whitespace-only values are all rejected, so SourcePath is always
            // non-blank; the path is not checked for existence.
            if (string.IsNullOrWhiteSpace(sourcePath))
            {
                throw new ArgumentException("Source path cannot be empty.", nameof(sourcePath));
            }

            // The output path follows the same rule and is likewise stored as given, without
            // normalising or creating anything.
            if (string.IsNullOrWhiteSpace(outputPath))
            {
                throw new ArgumentException("Output path cannot be empty.", nameof(outputPath));
            }

            SourcePath = sourcePath;
            OutputPath = outputPath;
        }

        /// <summary>
        /// 待转换源文件的完整路径。
        /// </summary>
        public string SourcePath { get; }

        /// <summary>
        /// 待转换源文件名，包含扩展名。
        /// </summary>
        public string FileName => Path.GetFileName(SourcePath);

        /// <summary>
        /// 当前源文件对应的输出路径，包括单文件目标文件路径。
        /// </summary>
        public string OutputPath { get; }
    }
}
