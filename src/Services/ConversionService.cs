/*
 * Routes a conversion request to one of six converter objects, keyed by ConversionType. A caller
 * can first turn a source file extension and a target format string into a ConversionType with
 * GetConversionType. It then passes a ConversionTask carrying that type to ConvertAsync, which
 * looks up the matching converter and awaits it. The converters are created once in the
 * constructor and reused for every call, so all conversions made through one service share the
 * same instances.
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
    public class ConversionService
    {
        private readonly Dictionary<ConversionType, IPdfConverter> _converters;

        public ConversionService()
        {
            _converters = new Dictionary<ConversionType, IPdfConverter>
            {
                { ConversionType.PdfToWord, new PdfToWordConverter() },
                { ConversionType.PdfToImage, new PdfToImageConverter() },
                { ConversionType.PdfToExcel, new PdfToExcelConverter() },
                { ConversionType.ImageToPdf, new ImageToPdfConverter() },
                { ConversionType.WordToPdf, new WordToPdfConverter() },
                { ConversionType.ExcelToPdf, new ExcelToPdfConverter() }
            };
        }

        public IPdfConverter? GetConverter(ConversionType type)
        {
            // Returns null instead of throwing when a type has no entry; ConvertAsync relies on
            // this to report the error itself.
            return _converters.TryGetValue(type, out var converter) ? converter : null;
        }

        public ConversionType? GetConversionType(string sourceExtension, string targetFormat)
        {
            // Both inputs are lowercased so that values like ".PDF" or "Word" match the lowercase
            // patterns below.
            sourceExtension = sourceExtension.ToLowerInvariant();
            targetFormat = targetFormat.ToLowerInvariant();

            // A PDF source chooses among the PDF-to-X types, and the target may be a name or an
            // extension; for example (".PDF", "Excel") yields PdfToExcel. Any other source maps
            // only when the target is "pdf" or ".pdf".
            if (sourceExtension == ".pdf")
            {
                return targetFormat switch
                {
                    "word" or ".docx" => ConversionType.PdfToWord,
                    "image" or ".png" or ".jpg" => ConversionType.PdfToImage,
                    "excel" or ".xlsx" => ConversionType.PdfToExcel,
                    _ => null
                };
            }

            if (targetFormat == "pdf" || targetFormat == ".pdf")
            {
                return sourceExtension switch
                {
                    ".docx" or ".doc" => ConversionType.WordToPdf,
                    ".xlsx" or ".xls" => ConversionType.ExcelToPdf,
                    ".png" or ".jpg" or ".jpeg" or ".bmp" or ".gif" or ".tiff" => ConversionType.ImageToPdf,
                    _ => null
                };
            }

            // Pairs that fit neither branch give null, such as ".docx" to "excel". ".pdf" to "pdf"
            // also gives null, through the first switch's default.
            return null;
        }

        public async Task<bool> ConvertAsync(ConversionTask task, IProgress<int>? progress = null,
            CancellationToken cancellationToken = default)
        {
            var converter = GetConverter(task.ConversionType);
            // An unknown type is reported like a converter failure: a message on the task and a
            // false result, not an exception.
            if (converter == null)
            {
                task.ErrorMessage = "不支持的转换类型";
                return false;
            }

            return await converter.ConvertAsync(task, progress, cancellationToken);
        }
    }
}
