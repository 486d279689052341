using System;

namespace PDFConverter.Pdf.Net.Exceptions;

/// <summary>
/// A PDFium call failed; <see cref="ErrorCode"/> is FPDF_GetLastError's FPDF_ERR_* value (0 where PDFium gives none).
/// </summary>
public class PdfiumException : Exception
{
    public PdfiumException(uint errorCode, string message) : base(message)
    {
        ErrorCode = errorCode;
    }

    public uint ErrorCode { get; }

    /// <summary>
    /// The exception for FPDF_GetLastError after a failed load: a password error gives InvalidPasswordException.
    /// </summary>
    internal static PdfiumException FromLastError()
    {
        uint code = Pdfium.FPDF_GetLastError();
        switch (code)
        {
            case 4:
                return new InvalidPasswordException();
            case 2:
                return new PdfiumException(code, "The file was not found or could not be opened.");
            case 3:
                return new PdfiumException(code, "The file is not a PDF or is damaged.");
            case 5:
                return new PdfiumException(code, "The document's security scheme is not supported.");
            case 6:
                return new PdfiumException(code, "The page was not found or its content is damaged.");
            default:
                return new PdfiumException(code, "PDFium failed (error " + code + ").");
        }
    }
}

/// <summary>
/// The document needs a password, or the one given is wrong (FPDF_ERR_PASSWORD).
/// </summary>
public class InvalidPasswordException : PdfiumException
{
    public InvalidPasswordException() : base(4, "A password is required or the password is wrong.")
    {
    }
}
