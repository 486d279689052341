using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using PDFConverter.Pdf.Enums;
using PDFConverter.Pdf.Net.Exceptions;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// A PDF opened by PDFium. The file's bytes are copied to unmanaged memory (FPDF_LoadMemDocument64) and stay there until
/// <see cref="Dispose"/>, which closes the pages, the forms, the document and the stream it was loaded from.
/// </summary>
public class PdfDocument : IDisposable
{
    private const int FontTrueType = 2;
    private IntPtr _data;
    private Stream _stream;
    private ReadOnlyList<PdfBookmark> _bookmarks;
    private string _creator;
    private string _producer;
    private readonly Dictionary<string, IntPtr> _fonts = new Dictionary<string, IntPtr>();

    private PdfDocument(IntPtr handle, IntPtr data, Stream stream, PdfForms forms)
    {
        Handle = handle;
        _data = data;
        _stream = stream;
        FormFill = forms;
        forms?.Attach(handle);
        Pages = new PdfPageCollection(this, Pdfium.FPDF_GetPageCount(handle));
    }

    internal IntPtr Handle { get; private set; }

    public PdfForms FormFill { get; }

    public PdfPageCollection Pages { get; }

    public bool IsDisposed => Handle == IntPtr.Zero;

    /// <summary>
    /// The outline, top level first; each bookmark holds its children.
    /// </summary>
    public ReadOnlyList<PdfBookmark> Bookmarks
    {
        get
        {
            if (_bookmarks == null)
            {
                lock (PdfCommon.SyncRoot)
                {
                    _bookmarks = PdfBookmark.ReadChildren(this, IntPtr.Zero, 0);
                }
            }
            return _bookmarks;
        }
    }

    /// <summary>The document information's Creator; a value set here is written by the next Save.</summary>
    public string Creator
    {
        get => _creator ?? GetMetaText("Creator");
        set => _creator = value;
    }

    /// <summary>The document information's Producer; a value set here is written by the next Save.</summary>
    public string Producer
    {
        get => _producer ?? GetMetaText("Producer");
        set => _producer = value;
    }

    /// <summary>A new document without pages (FPDF_CreateNewDocument).</summary>
    public static PdfDocument CreateDocument()
    {
        PdfCommon.Initialize();
        lock (PdfCommon.SyncRoot)
        {
            return new PdfDocument(Pdfium.FPDF_CreateNewDocument(), IntPtr.Zero, null, null);
        }
    }

    /// <summary>Reads the file and closes it again: the document works on its copy in memory.</summary>
    public static PdfDocument Load(string path, PdfForms forms = null, string password = null)
    {
        using var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        return Load(file, forms, password, true);
    }

    /// <summary>
    /// Reads the whole stream from its start. Unless <paramref name="leaveOpen"/>, the document owns the stream and
    /// closes it with itself. A wrong or missing password throws <see cref="InvalidPasswordException"/>, a damaged or
    /// non-PDF file a <see cref="PdfiumException"/>.
    /// </summary>
    public static PdfDocument Load(Stream stream, PdfForms forms = null, string password = null, bool leaveOpen = false)
    {
        PdfCommon.Initialize();
        byte[] bytes;
        if (stream is MemoryStream memory)
        {
            bytes = memory.ToArray();
        }
        else
        {
            using var copy = new MemoryStream();
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            stream.CopyTo(copy);
            bytes = copy.ToArray();
        }

        IntPtr data = Marshal.AllocHGlobal(Math.Max(bytes.Length, 1));
        Marshal.Copy(bytes, 0, data, bytes.Length);
        lock (PdfCommon.SyncRoot)
        {
            IntPtr handle = Pdfium.FPDF_LoadMemDocument64(data, (UIntPtr)(ulong)bytes.Length, password);
            if (handle == IntPtr.Zero)
            {
                var error = PdfiumException.FromLastError();
                Marshal.FreeHGlobal(data);
                if (!leaveOpen)
                {
                    stream.Dispose();
                }
                throw error;
            }
            return new PdfDocument(handle, data, leaveOpen ? null : stream, forms);
        }
    }

    /// <summary>
    /// Writes a copy of the document to a file (FPDF_SaveAsCopy, or FPDF_SaveWithVersion when
    /// <paramref name="version"/> is set, e.g. 17 for PDF 1.7).
    /// </summary>
    public void Save(string path, SaveFlags flags, int version = 0)
    {
        using var file = new FileStream(path, FileMode.Create, FileAccess.Write);
        Save(file, flags, version);
    }

    /// <summary>
    /// Writes a copy of the document to a stream. A Creator or Producer set on the document is added as an incremental
    /// update of the document information, unless the copy stays encrypted (its strings would need the document's key).
    /// </summary>
    public void Save(Stream stream, SaveFlags flags, int version = 0)
    {
        bool encrypted;
        lock (PdfCommon.SyncRoot)
        {
            ThrowIfDisposed();
            encrypted = Pdfium.FPDF_GetSecurityHandlerRevision(Handle) != -1 && flags != SaveFlags.Remove;
        }
        if ((_creator == null && _producer == null) || encrypted)
        {
            WriteCopy(stream, flags, version);
            return;
        }
        var info = new Dictionary<string, string>();
        foreach (string key in new[] { "Title", "Author", "Subject", "Keywords", "Creator", "Producer", "CreationDate", "ModDate" })
        {
            info[key] = GetMetaText(key);
        }
        info["Creator"] = Creator;
        info["Producer"] = Producer;
        using var copy = new MemoryStream();
        WriteCopy(copy, flags, version);
        byte[] bytes = PdfInfoUpdate.Append(copy.ToArray(), info);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    private void WriteCopy(Stream stream, SaveFlags flags, int version)
    {
        byte[] chunk = new byte[0];
        var writer = new Pdfium.FPDF_FILEWRITE
        {
            version = 1,
            WriteBlock = (pThis, pData, size) =>
            {
                int length = (int)(ulong)size;
                if (chunk.Length < length)
                {
                    chunk = new byte[length];
                }
                Marshal.Copy(pData, chunk, 0, length);
                stream.Write(chunk, 0, length);
                return 1;
            },
        };
        int ok;
        lock (PdfCommon.SyncRoot)
        {
            ThrowIfDisposed();
            ok = version > 0
                ? Pdfium.FPDF_SaveWithVersion(Handle, ref writer, (UIntPtr)(uint)flags, version)
                : Pdfium.FPDF_SaveAsCopy(Handle, ref writer, (UIntPtr)(uint)flags);
        }
        GC.KeepAlive(writer.WriteBlock);
        if (ok == 0)
        {
            throw new PdfiumException(Pdfium.FPDF_GetLastError(), "The document could not be saved.");
        }
        stream.Flush();
    }

    private string GetMetaText(string tag)
    {
        lock (PdfCommon.SyncRoot)
        {
            ThrowIfDisposed();
            int length = (int)(ulong)Pdfium.FPDF_GetMetaText(Handle, tag, null, UIntPtr.Zero);
            if (length <= 2)
            {
                return string.Empty;
            }
            var buffer = new byte[length];
            Pdfium.FPDF_GetMetaText(Handle, tag, buffer, (UIntPtr)(uint)length);
            return Encoding.Unicode.GetString(buffer, 0, length - 2);
        }
    }

    /// <summary>
    /// The TrueType font file at <paramref name="path"/> loaded into the document (FPDFText_LoadFont, embedded; as a CID
    /// font with <paramref name="cid"/>), once for the document; zero when PDFium can't load it. Closed with the document.
    /// </summary>
    internal IntPtr LoadFont(string path, bool cid)
    {
        string key = (cid ? "cid:" : "simple:") + path;
        if (!_fonts.TryGetValue(key, out IntPtr font))
        {
            byte[] data = File.ReadAllBytes(path);
            font = _fonts[key] = Pdfium.FPDFText_LoadFont(Handle, data, (uint)data.Length, FontTrueType, cid ? 1 : 0);
        }
        return font;
    }

    internal void ThrowIfDisposed()
    {
        if (IsDisposed)
        {
            throw new ObjectDisposedException(nameof(PdfDocument));
        }
    }

    public void Dispose()
    {
        lock (PdfCommon.SyncRoot)
        {
            if (IsDisposed)
            {
                return;
            }
            Pages.CloseAll();
            FormFill?.Detach();
            foreach (IntPtr font in _fonts.Values)
            {
                if (font != IntPtr.Zero)
                {
                    Pdfium.FPDFFont_Close(font);
                }
            }
            _fonts.Clear();
            Pdfium.FPDF_CloseDocument(Handle);
            Handle = IntPtr.Zero;
            if (_data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_data);
            }
            _data = IntPtr.Zero;
            _stream?.Dispose();
            _stream = null;
        }
        GC.SuppressFinalize(this);
    }
}
