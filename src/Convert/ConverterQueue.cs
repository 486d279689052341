/*
 * Routes each document to the Converter registered for its file extension. The
 * extension-to-converter table is built once, in the constructor.
 */
using PDFConverter.Models;

using System.Collections.Generic;

namespace PDFConverter.Convert
{

    public class ConverterQueue
    {
        public IDictionary<string, Converter> Converters { get; }

        public ConverterQueue(IEnumerable<Converter> converters)
        {
            Converters = new Dictionary<string, Converter>();
            foreach (Converter converter in converters)
            {
                // Dictionary.Add throws ArgumentException if two converters report the same
                // SupportedExtension.
                Converters.Add(converter.SupportedExtension, converter);
            }
        }

        public void Push(DocumentInfoModel documentInfo)
        {
            // The indexer throws KeyNotFoundException when no converter is registered for the
            // document's extension.
            Converters[documentInfo.Extension].Push(documentInfo);
        }
    }
}
