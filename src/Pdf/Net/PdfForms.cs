using System;
using System.Runtime.InteropServices;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// The form-fill environment of a document (FPDFDOC_InitFormFillEnvironment): with it, pages render their form fields
/// (FPDF_FFLDraw). Handed to <see cref="PdfDocument.Load(System.IO.Stream, PdfForms, string, bool)"/>, it lives and
/// closes with that document. Its FPDF_FORMFILLINFO has no callbacks: the engine shows forms, it does not drive them.
/// </summary>
public class PdfForms
{
    private IntPtr _formInfo;

    internal IntPtr Handle { get; private set; }

    internal void Attach(IntPtr document)
    {
        // FPDF_FORMFILLINFO version 1 is an int and about thirty pointers; a zeroed block larger than that leaves
        // every callback unset.
        int size = 64 * IntPtr.Size;
        _formInfo = Marshal.AllocHGlobal(size);
        for (int i = 0; i < size; i += 4)
        {
            Marshal.WriteInt32(_formInfo, i, 0);
        }
        Marshal.WriteInt32(_formInfo, 0, 1);
        Handle = Pdfium.FPDFDOC_InitFormFillEnvironment(document, _formInfo);
    }

    internal void Detach()
    {
        if (Handle != IntPtr.Zero)
        {
            Pdfium.FPDFDOC_ExitFormFillEnvironment(Handle);
            Handle = IntPtr.Zero;
        }
        if (_formInfo != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(_formInfo);
            _formInfo = IntPtr.Zero;
        }
    }
}
