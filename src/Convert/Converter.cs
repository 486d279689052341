using PDFConverter.Models;
using System.Collections.Generic;

namespace PDFConverter.Convert
{
    /// <summary>
    /// Base of the per-extension converters that ConverterQueue dispatches to: documents pushed here
    /// wait in order and Convert works them off.
    /// </summary>
    public abstract class Converter
    {
        private readonly object _lock = new object();

        /// <summary>Documents pushed and not yet taken by Convert.</summary>
        protected Queue<DocumentInfoModel> Documents { get; } = new Queue<DocumentInfoModel>();

        /// <summary>The file extension (e.g. ".xlsx") whose documents this converter takes.</summary>
        public virtual string SupportedExtension { get; set; }

        /// <summary>Queues the document and runs Convert.</summary>
        public void Push(DocumentInfoModel documentInfo)
        {
            lock (_lock)
            {
                Documents.Enqueue(documentInfo);
            }
            Convert();
        }

        protected abstract void Convert();
    }
}
