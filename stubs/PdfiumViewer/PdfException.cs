// Stand-in for the PdfiumViewer library (not served by any registry): the error of a failed load.
using System;

namespace PdfiumViewer
{
    public class PdfException : Exception
    {
        public PdfException(uint errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>PDFium's FPDF_GetLastError value: 2 file, 3 format, 4 password, 5 security, 6 page.</summary>
        public uint ErrorCode { get; }
    }
}
