using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFConverter.Models.OtherView;
using PDFConverter.Models.OtherView.Execution;

namespace PDFConverter.Services.OtherView.Conversion;

/// <summary>
/// Executes TXT to PDF conversion through the parallel other-conversion pipeline.
/// </summary>
public sealed class TxtToPdfConversionExecutor
    : OtherConversionExecutorBase<TxtToPdfBindingModel, OtherConversionNoSettings>
{
    // Bounded stream buffers keep arbitrarily large text inputs outside the large-object heap.
    private const int StreamBufferSize = 16 * 1024;

    // UTF-32 BOM detection needs four bytes and must be checked before the UTF-16 preambles.
    private const int MaximumPreambleLength = 4;

    // Code page 936 is the legacy fallback for Simplified Chinese and is unavailable on non-Windows runtimes.
    private const int LegacyChineseCodePage = 936;
    private const int EncodingDetectionCompletedProgress = 10;
    private const int MaximumWorkingProgress = 99;
    private const int CompletedProgress = 100;
    private const long ProgressScale = 100;
    private const float DefaultFontSize = 12f;
    private const float DefaultLineSpacing = 18f;
    private const float DefaultPageMargin = 40f;
    private const string TrueTypeCollectionIndexSuffix = ",0";
    private const string TrueTypeCollectionExtension = ".ttc";
    private const string TabReplacement = "    ";
    private const string EmptyLineContent = "\u00A0";
    private const string FontUnavailableMessage = "No supported Chinese font was found.";

    private static readonly string[] PreferredFontFileNames =
    [
        "msyh.ttc",
        "simsun.ttc",
        "simhei.ttf",
        "arial.ttf"
    ];

    private static readonly Encoding[] BomEncodings =
    [
        new UTF8Encoding(encoderShouldEmitUTF8Identifier: true, throwOnInvalidBytes: true),
        Encoding.Unicode,
        Encoding.BigEndianUnicode,
        Encoding.UTF32,
        new UTF32Encoding(
            bigEndian: true,
            byteOrderMark: true)
    ];

    private TxtToPdfConversionExecutor()
        : base(OtherConversionOutputPathResolver.Instance)
    {
    }

    /// <summary>
    /// Gets the singleton executor.
    /// </summary>
    public static TxtToPdfConversionExecutor Instance { get; } = new();

    /// <inheritdoc />
    protected override OtherConversionNoSettings CreateSettingsSnapshot(TxtToPdfBindingModel bindingModel)
    {
        return OtherConversionNoSettings.Instance;
    }

    /// <inheritdoc />
    protected override Task<OtherConversionFileResult> ConvertFileAsync(
        OtherConversionFileRequest request,
        OtherConversionNoSettings settings,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        return Task.Run(() => ConvertFile(request, progress, cancellationToken), cancellationToken);
    }

    /// <summary>
    /// Converts the request on the background task scheduler.
    /// </summary>
    /// <param name="request">The single-output conversion request.</param>
    /// <param name="progress">The per-file progress callback.</param>
    /// <param name="cancellationToken">The task cancellation token.</param>
    /// <returns>The completed conversion result.</returns>
    private static OtherConversionFileResult ConvertFile(
        OtherConversionFileRequest request,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        var isCompleted = false;
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            var encoding = DetectTextEncoding(request.SourcePath, progress, cancellationToken);
            // Font and encoding are resolved before the output is opened, so a missing font fails
            // without creating a file.
            var font = new Font(CreateEmbeddedBaseFont(), DefaultFontSize, Font.NORMAL, BaseColor.Black);
            // CreateNew throws if the output already exists, so an existing file is never
            // overwritten. The path is expected to be unique from the resolver.
            using (var outputStream = new FileStream(
                request.OutputPath,
                FileMode.CreateNew,
                FileAccess.Write,
                FileShare.None,
                StreamBufferSize,
                FileOptions.SequentialScan))
            using (var document = new Document(
                PageSize.A4,
                DefaultPageMargin,
                DefaultPageMargin,
                DefaultPageMargin,
                DefaultPageMargin))
            {
                PdfWriter.GetInstance(document, outputStream);
                document.Open();
                try
                {
                    using (var inputStream = new FileStream(
                        request.SourcePath,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite,
                        StreamBufferSize,
                        FileOptions.SequentialScan))
                    using (var reader = new StreamReader(
                        inputStream,
                        encoding,
                        detectEncodingFromByteOrderMarks: true,
                        bufferSize: StreamBufferSize))
                    {
                        WriteTextContent(document, reader, inputStream, font, progress, cancellationToken);
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch
                {
                    // iTextSharp throws when closing a document with no pages. Adding a
                    // placeholder lets the using block dispose the document without hiding the
                    // original exception.
                    EnsureDocumentCanClose(document, font);
                    throw;
                }

                // Close runs inside the usings so the PDF trailer is written before the stream is
                // flushed and disposed.
                document.Close();
            }

            // Set only after both usings have disposed, so a failure while writing or closing the
            // file still deletes it.
            isCompleted = true;
            progress.Report(CompletedProgress);
            return OtherConversionFileResult.CreateSucceeded(request.SourcePath, request.OutputPath);
        }
        finally
        {
            if (!isCompleted)
            {
                DeleteIncompleteOutput(request.OutputPath);
            }
        }
    }

    /// <summary>
    /// Writes the text content line by line through a bounded streaming reader.
    /// </summary>
    /// <param name="document">The destination PDF document.</param>
    /// <param name="reader">The streaming text reader.</param>
    /// <param name="inputStream">The input stream used to derive progress from byte position.</param>
    /// <param name="font">The embedded font used for every paragraph.</param>
    /// <param name="progress">The per-file progress callback.</param>
    /// <param name="cancellationToken">The task cancellation token.</param>
    private static void WriteTextContent(
        Document document,
        StreamReader reader,
        FileStream inputStream,
        Font font,
        IProgress<int> progress,
        CancellationToken cancellationToken)
    {
        var hasAnyLine = false;
        var lastReportedProgress = EncodingDetectionCompletedProgress;
        string? line;
        while ((line = reader.ReadLine()) is not null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            AddTextLine(document, line, font);
            hasAnyLine = true;
            ReportWritingProgress(inputStream, progress, ref lastReportedProgress);
        }

        // Covers a file that is empty, or only a byte order mark, after decoding.
        if (!hasAnyLine)
        {
            // Empty sources must produce a valid single-page PDF.
            AddTextLine(document, string.Empty, font);
        }
    }

    /// <summary>
    /// Adds one source line to the PDF document, substituting tabs and empty-line padding.
    /// </summary>
    /// <param name="document">The destination PDF document.</param>
    /// <param name="line">The source line content.</param>
    /// <param name="font">The font applied to the paragraph.</param>
    private static void AddTextLine(Document document, string line, Font font)
    {
        var paragraph = new Paragraph(
            string.IsNullOrEmpty(line) ? EmptyLineContent : line.Replace("\t", TabReplacement),
            font)
        {
            Leading = DefaultLineSpacing,
            SpacingBefore = 0,
            SpacingAfter = 0
        };

        document.Add(paragraph);
    }

    /// <summary>
    /// Ensures the PDF document contains at least one page before it is closed.
    /// </summary>
    /// <param name="document">The document to inspect.</param>
    /// <param name="font">The font applied to the placeholder paragraph.</param>
    private static void EnsureDocumentCanClose(Document document, Font font)
    {
        // PageNumber stays 0 until content is added, so a document that fails before its first
        // line is what needs the placeholder.
        if (document.PageNumber == 0)
        {
            AddTextLine(document, string.Empty, font);
        }
    }

    /// <summary>
    /// Reports byte-position progress scaled into the remaining 10 to 99 range.
    /// </summary>
    /// <param name="inputStream">The input stream used to derive progress from byte position.</param>
    /// <param name="progress">The per-file progress callback.</param>
    /// <param name="lastReportedProgress">The previously reported progress value.</param>
    private static void ReportWritingProgress(FileStream inputStream, IProgress<int> progress, ref int lastReportedProgress)
    {
        // A zero-length file would divide by zero. An empty source still gets its placeholder line
        // and then the final 100.
        if (inputStream.Length <= 0)
        {
            return;
        }

        // The range stops at 99 so that 100 is reported only once the document has closed and the
        // output is kept.
        const long writingProgressRange = MaximumWorkingProgress - EncodingDetectionCompletedProgress;
        // The writing phase spans 10 to 99, a range of 89 points. Halfway through a 1,000-byte
        // file, Position 500 gives 500 * 89 / 1000 = 44, so 54 is reported. Min caps it at 89 in
        // case Position reads past Length.
        var normalizedProgress = Math.Min(writingProgressRange, inputStream.Position * writingProgressRange / inputStream.Length);
        var newProgress = EncodingDetectionCompletedProgress + (int)normalizedProgress;
        // The reader fills its buffer ahead of the lines it returns, so Position moves in 16 KB
        // steps. This check drops repeats and keeps reports rising.
        if (newProgress > lastReportedProgress)
        {
            lastReportedProgress = newProgress;
            progress.Report(newProgress);
        }
    }

    /// <summary>
    /// Detects the text encoding in priority order: BOM, UTF-8 (no BOM), then legacy Chinese code page.
    /// </summary>
    /// <param name="sourcePath">The source text file path.</param>
    /// <param name="progress">The per-file progress callback.</param>
    /// <param name="cancellationToken">The task cancellation token.</param>
    /// <returns>The detected encoding.</returns>
    private static Encoding DetectTextEncoding(string sourcePath, IProgress<int> progress, CancellationToken cancellationToken)
    {
        var bomEncoding = DetectBomEncoding(sourcePath);
        if (bomEncoding != null)
        {
            progress.Report(EncodingDetectionCompletedProgress);
            return bomEncoding;
        }

        if (IsUtf8Encoding(sourcePath, progress, cancellationToken))
        {
            progress.Report(EncodingDetectionCompletedProgress);
            // throwOnInvalidBytes is false here because validity was already checked. A file that
            // changes between the check and the read then gets replacement characters instead of
            // an exception.
            return new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: false);
        }

        progress.Report(EncodingDetectionCompletedProgress);
        return GetLegacyChineseEncoding();
    }

    /// <summary>
    /// Detects a known byte order mark by reading at most four bytes from the source file.
    /// </summary>
    /// <param name="sourcePath">The source text file path.</param>
    /// <returns>The matching encoding, or <see langword="null"/> when no BOM is present.</returns>
    private static Encoding? DetectBomEncoding(string sourcePath)
    {
        var preambleBytes = new byte[MaximumPreambleLength];
        int bytesRead;
        using (var detectionStream = new FileStream(
                   sourcePath,
                   FileMode.Open,
                   FileAccess.Read,
                   FileShare.ReadWrite,
                   bufferSize: MaximumPreambleLength,
                   FileOptions.SequentialScan))
        {
            bytesRead = detectionStream.Read(preambleBytes, 0, preambleBytes.Length);
        }

        // The order of the array sets precedence. UTF-32 LE shares its first two bytes with the
        // UTF-16 LE preamble, so it is tried after UTF-16 LE and only matches if UTF-16 LE does
        // not.
        foreach (var encoding in BomEncodings)
        {
            var preamble = encoding.GetPreamble();
            // Checking length first means a file shorter than a preamble never matches the zero
            // padding left in the unread part of the buffer.
            if (preamble.Length <= bytesRead && StartsWith(preambleBytes, preamble))
            {
                return encoding;
            }
        }

        return null;
    }

    /// <summary>
    /// Determines whether the byte buffer starts with the specified prefix.
    /// </summary>
    /// <param name="value">The byte buffer to inspect.</param>
    /// <param name="prefix">The prefix to compare against.</param>
    /// <returns><see langword="true"/> when the buffer starts with the prefix.</returns>
    private static bool StartsWith(byte[] value, byte[] prefix)
    {
        for (var index = 0; index < prefix.Length; index++)
        {
            if (value[index] != prefix[index])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Determines whether the file content is valid UTF-8 by streaming it in fixed-size chunks.
    /// Memory usage is bounded by the buffer size regardless of file length.
    /// </summary>
    /// <param name="sourcePath">The source text file path.</param>
    /// <param name="progress">The per-file progress callback.</param>
    /// <param name="cancellationToken">The task cancellation token.</param>
    /// <returns><see langword="true"/> when the content is valid UTF-8 without a BOM.</returns>
    private static bool IsUtf8Encoding(string sourcePath, IProgress<int> progress, CancellationToken cancellationToken)
    {
        var strictUtf8 = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);
        var decoder = strictUtf8.GetDecoder();
        var buffer = new byte[StreamBufferSize];
        // Sized for the worst case of one 16 KB chunk plus bytes carried over, so Convert never
        // runs out of output room.
        var charBuffer = new char[strictUtf8.GetMaxCharCount(StreamBufferSize)];

        try
        {
            using var stream = new FileStream(
                sourcePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite,
                StreamBufferSize,
                FileOptions.SequentialScan);
            var lastReportedProgress = 0;
            int bytesRead;
            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // flush is false so that a character split across two 16 KB chunks is carried over
                // to the next read rather than rejected. The decoded characters are thrown away,
                // and only validity matters.
                decoder.Convert(
                    buffer,
                    0,
                    bytesRead,
                    charBuffer,
                    0,
                    charBuffer.Length,
                    flush: false,
                    out _,
                    out _,
                    out _);
                ReportEncodingProgress(stream, progress, ref lastReportedProgress);
            }

            // Flushing makes a multi-byte sequence cut off at the end of the file throw, so a
            // truncated tail is not taken for UTF-8.
            decoder.Convert(Array.Empty<byte>(), 0, 0, charBuffer, 0, charBuffer.Length, flush: true, out _, out _, out _);
            return true;
        }
        catch (DecoderFallbackException)
        {
            return false;
        }
    }

    /// <summary>
    /// Reports encoding-detection progress scaled to the first ten percentage points.
    /// </summary>
    /// <param name="stream">The stream used to derive progress from its byte position.</param>
    /// <param name="progress">The per-file progress callback.</param>
    /// <param name="lastReportedProgress">The previously reported progress value.</param>
    private static void ReportEncodingProgress(FileStream stream, IProgress<int> progress, ref int lastReportedProgress)
    {
        if (stream.Length <= 0)
        {
            return;
        }

        // Detection covers 0 to 10. Position 8,192 of 16,384 bytes gives 8192 * 10 / 16384 = 5.
        var newProgress = (int)Math.Min(EncodingDetectionCompletedProgress, stream.Position * EncodingDetectionCompletedProgress / stream.Length);
        if (newProgress > lastReportedProgress)
        {
            lastReportedProgress = newProgress;
            progress.Report(newProgress);
        }
    }

    /// <summary>
    /// Gets the legacy Chinese encoding, falling back to the platform default on non-Windows runtimes.
    /// </summary>
    /// <returns>The legacy Chinese encoding.</returns>
    private static Encoding GetLegacyChineseEncoding()
    {
        try
        {
            // Code page 936 is the fallback for any content that is not valid UTF-8, so
            // single-byte legacy files are also decoded as 936.
            return Encoding.GetEncoding(LegacyChineseCodePage);
        }
        catch (ArgumentException)
        {
            // ArgumentException means the runtime has no provider registered for the code page.
            return Encoding.Default;
        }
    }

    /// <summary>
    /// Resolves a Chinese-capable font from the system fonts directory.
    /// </summary>
    /// <returns>An embedded Unicode base font.</returns>
    private static BaseFont CreateEmbeddedBaseFont()
    {
        var fontsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
        foreach (var fileName in PreferredFontFileNames)
        {
            var fontPath = Path.Combine(fontsDirectory, fileName);
            if (!File.Exists(fontPath))
            {
                continue;
            }

            // iTextSharp opens a TrueType collection member only through a ",index" suffix. Index
            // 0 takes the first face in the collection.
            var fontLocation = Path.GetExtension(fontPath).Equals(TrueTypeCollectionExtension, StringComparison.OrdinalIgnoreCase)
                ? fontPath + TrueTypeCollectionIndexSuffix
                : fontPath;
            try
            {
                // IDENTITY_H with EMBEDDED writes the glyphs into the PDF, so CJK text renders
                // without the reader needing the font installed.
                return BaseFont.CreateFont(fontLocation, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            }
            catch (DocumentException)
            {
                // Try the next Windows font before deciding that no usable font exists.
            }
            catch (IOException)
            {
                // A damaged or locked font file should not prevent embedding the next fallback.
            }
        }

        // Thrown before the output is created, so the cleanup in ConvertFile finds nothing to
        // delete.
        throw new FileNotFoundException(FontUnavailableMessage);
    }

    /// <summary>
    /// Deletes an incomplete output file after a failed or canceled conversion.
    /// </summary>
    /// <param name="outputPath">The output path to remove.</param>
    private static void DeleteIncompleteOutput(string outputPath)
    {
        try
        {
            if (File.Exists(outputPath))
            {
                File.Delete(outputPath);
            }
        }
        catch (UnauthorizedAccessException)
        {
            // Cleanup is best effort and has no safe recovery path.
        }
        catch (IOException)
        {
            // Cleanup is best effort and has no safe recovery path.
        }
    }
}
