/*
 * Declares the P/Invoke entry points that the engine's wrapper classes use to call the native
 * PDFium library. Every entry uses the same library name and calling convention, passes documents,
 * pages, text pages, searches, bitmaps, fonts and annotations as raw IntPtr handles, and passes
 * strings either as ANSI (LPStr) or as UTF-16. Handles come in a fixed order: the library is
 * initialised first, then a document is loaded, then a page, then its text page or a search on it.
 * Each handle is closed with its matching call, from the innermost outward. The wrappers in this
 * document hold PdfCommon.SyncRoot around each call.
 */
using System;
using System.Runtime.InteropServices;

namespace PDFConverter.Pdf.Net;

/// <summary>
/// PDFium's C API (fpdfview.h, fpdf_text.h, fpdf_doc.h, fpdf_annot.h, fpdf_save.h, fpdf_edit.h) as the engine calls it.
/// FPDF_DWORD and the other C "unsigned long" parameters are passed as UIntPtr: 64 bits on Linux, 32 bits on Windows x86.
/// </summary>
internal static class Pdfium
{
    private const string Lib = "pdfium";
    /// <summary>
    /// On Windows x86 this must match the stdcall exports; on 64-bit platforms the runtime ignores
    /// the setting.
    /// </summary>
    private const CallingConvention Conv = CallingConvention.StdCall;

    /// <summary>
    /// Sequential layout keeps the fields in the C struct's order; the version field tells the
    /// library which of the later fields it may read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FPDF_LIBRARY_CONFIG
    {
        public int version;
        public IntPtr m_pUserFontPaths;
        public IntPtr m_pIsolate;
        public uint m_v8EmbedderSlot;
        public IntPtr m_pPlatform;
    }

    /// <summary>
    /// The library calls this during a save, once per block of output, passing the FPDF_FILEWRITE
    /// it was given as pThis. It must return nonzero for success, and the delegate must stay
    /// reachable until the save call returns.
    /// </summary>
    [UnmanagedFunctionPointer(Conv)]
    public delegate int WriteBlockHandler(IntPtr pThis, IntPtr pData, UIntPtr size);

    /// <summary>
    /// Passed by ref to the save functions, so WriteBlock is marshalled as a native function
    /// pointer inside the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FPDF_FILEWRITE
    {
        public int version;
        public WriteBlockHandler WriteBlock;
    }

    /// <summary>
    /// Must run before any other call in this class.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_InitLibraryWithConfig(ref FPDF_LIBRARY_CONFIG config);
    /// <summary>
    /// Holds the code of the most recent failure; Insert, Move and ImportPages read it right after
    /// a failed call, before making any other call.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern uint FPDF_GetLastError();

    /// <summary>
    /// The memory at data must stay valid until FPDF_CloseDocument; a null password means none.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDF_LoadMemDocument64(IntPtr data, UIntPtr size, [MarshalAs(UnmanagedType.LPStr)] string password);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_CloseDocument(IntPtr document);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_GetPageCount(IntPtr document);
    /// <summary>
    /// Returns the size in bytes of the UTF-16LE value including its terminator, so it can be
    /// called once with buflen 0 to size the buffer and again to fill it.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern UIntPtr FPDF_GetMetaText(IntPtr document, [MarshalAs(UnmanagedType.LPStr)] string tag, byte[] buffer, UIntPtr buflen);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_GetSecurityHandlerRevision(IntPtr document);
    /// <summary>
    /// Returns nonzero on success; flags is a C unsigned long, hence UIntPtr.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_SaveAsCopy(IntPtr document, ref FPDF_FILEWRITE fileWrite, UIntPtr flags);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_SaveWithVersion(IntPtr document, ref FPDF_FILEWRITE fileWrite, UIntPtr flags, int fileVersion);

    /// <summary>
    /// Returns IntPtr.Zero if the page cannot be loaded; a nonzero handle must be released with
    /// FPDF_ClosePage.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_ClosePage(IntPtr page);
    [DllImport(Lib, CallingConvention = Conv)] public static extern float FPDF_GetPageWidthF(IntPtr page);
    [DllImport(Lib, CallingConvention = Conv)] public static extern float FPDF_GetPageHeightF(IntPtr page);
    /// <summary>
    /// Rotation is counted in quarter turns clockwise, 0 to 3, which is the same range used by the
    /// rotate arguments below.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFPage_GetRotation(IntPtr page);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFPage_SetRotation(IntPtr page, int rotate);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr firstScan, int stride);
    /// <summary>
    /// The colour is a 32-bit ARGB value carried in a UIntPtr because its C type is FPDF_DWORD.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, UIntPtr color);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFBitmap_GetBuffer(IntPtr bitmap);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFBitmap_GetStride(IntPtr bitmap);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFBitmap_Destroy(IntPtr bitmap);

    /// <summary>
    /// A text page belongs to its page and must be closed with FPDFText_ClosePage before the page
    /// is closed.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFText_LoadPage(IntPtr page);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFText_ClosePage(IntPtr textPage);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_CountChars(IntPtr textPage);
    /// <summary>
    /// Writes UTF-16 characters plus a terminating NUL and returns the count including the NUL. For
    /// example, asking for 5 characters fills 6 slots, returns 6, and PdfText.GetText keeps 5.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv, CharSet = CharSet.Unicode)] public static extern int FPDFText_GetText(IntPtr textPage, int startIndex, int count, [Out] char[] result);
    /// <summary>
    /// Computes the rectangles for a run of characters; FPDFText_GetRect then indexes into that
    /// result, so GetTextInfo makes both calls under one lock.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_CountRects(IntPtr textPage, int startIndex, int count);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_GetRect(IntPtr textPage, int rectIndex, out double left, out double top, out double right, out double bottom);
    /// <summary>
    /// startIndex -1 starts the search at the end of the page; flags is a C unsigned long.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv, CharSet = CharSet.Unicode)] public static extern IntPtr FPDFText_FindStart(IntPtr textPage, string findWhat, UIntPtr flags, int startIndex);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_FindNext(IntPtr handle);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_FindPrev(IntPtr handle);
    /// <summary>
    /// Meaningful only after FindNext or FindPrev has returned nonzero.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_GetSchResultIndex(IntPtr handle);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_GetSchCount(IntPtr handle);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFText_FindClose(IntPtr handle);

    /// <summary>
    /// Passing IntPtr.Zero as bookmark gives the first top-level entry; the outline is walked
    /// through children and next siblings.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFBookmark_GetFirstChild(IntPtr document, IntPtr bookmark);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFBookmark_GetNextSibling(IntPtr document, IntPtr bookmark);
    /// <summary>
    /// Returns the byte length of the UTF-16LE title including its terminator, in the same way as
    /// FPDF_GetMetaText.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern UIntPtr FPDFBookmark_GetTitle(IntPtr bookmark, byte[] buffer, UIntPtr buflen);
    /// <summary>
    /// May return IntPtr.Zero when the bookmark uses an action; the destination is then found
    /// through FPDFBookmark_GetAction and FPDFAction_GetDest.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFBookmark_GetDest(IntPtr document, IntPtr bookmark);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFBookmark_GetAction(IntPtr bookmark);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFAction_GetDest(IntPtr document, IntPtr action);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFDest_GetDestPageIndex(IntPtr document, IntPtr dest);
    /// <summary>
    /// Each has flag says whether the matching x, y or zoom output is set.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFDest_GetLocationInPage(IntPtr dest, out int hasX, out int hasY, out int hasZoom, out float x, out float y, out float zoom);

    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFPage_GetAnnotCount(IntPtr page);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFPage_GetAnnot(IntPtr page, int index);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFPage_CloseAnnot(IntPtr annot);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_GetFlags(IntPtr annot);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_SetFlags(IntPtr annot, int flags);
    /// <summary>
    /// Reads a page's size without loading the page and returns nonzero on success.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_GetPageSizeByIndexF(IntPtr document, int pageIndex, out FS_SIZEF size);

    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFDOC_InitFormFillEnvironment(IntPtr document, IntPtr formInfo);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFDOC_ExitFormFillEnvironment(IntPtr form);
    /// <summary>
    /// Must follow FPDF_LoadPage when a form environment exists, and FORM_OnBeforeClosePage must
    /// precede FPDF_ClosePage.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FORM_OnAfterLoadPage(IntPtr page, IntPtr form);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FORM_OnBeforeClosePage(IntPtr page, IntPtr form);
    /// <summary>
    /// Draws form fields over a bitmap already filled by FPDF_RenderPageBitmap, using the same
    /// viewport and rotation.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDF_FFLDraw(IntPtr form, IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
    /// <summary>
    /// Returns an open page handle; Insert closes it at once and keeps only the index in a PdfPage.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFPage_New(IntPtr document, int pageIndex, double width, double height);
    /// <summary>
    /// Reports no failure, so RemoveAt checks the index before calling it.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFPage_Delete(IntPtr document, int pageIndex);
    /// <summary>
    /// destPageIndex is the final index of the first moved page; the call returns 0 on failure, for
    /// example for an out-of-range or duplicate index.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_MovePages(IntPtr document, int[] pageIndices, UIntPtr length, int destPageIndex);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDF_CreateNewDocument();
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_ImportPagesByIndex(IntPtr destDoc, IntPtr srcDoc, int[] pageIndices, UIntPtr length, int index);
    /// <summary>
    /// Writes edited page objects into the page's content stream; without it, inserted or changed
    /// objects are not saved.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFPage_GenerateContent(IntPtr page);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFPage_CountObjects(IntPtr page);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFPage_GetObject(IntPtr page, int index);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFPageObj_GetType(IntPtr pageObject);
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFPage_InsertObject(IntPtr page, IntPtr pageObject);
    /// <summary>
    /// Multiplies the object's matrix by the matrix (a b c d e f) in PDF order.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFPageObj_Transform(IntPtr pageObject, double a, double b, double c, double d, double e, double f);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFPageObj_SetFillColor(IntPtr pageObject, uint r, uint g, uint b, uint a);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFPageObj_NewImageObj(IntPtr document);
    /// <summary>
    /// pages and count name loaded pages whose cached image is cleared; IntPtr.Zero with count 0
    /// clears none.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFImageObj_SetBitmap(IntPtr pages, int count, IntPtr imageObject, IntPtr bitmap);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFPageObj_NewTextObj(IntPtr document, [MarshalAs(UnmanagedType.LPStr)] string font, float fontSize);
    [DllImport(Lib, CallingConvention = Conv, CharSet = CharSet.Unicode)] public static extern int FPDFText_SetText(IntPtr textObject, string text);
    /// <summary>
    /// fontType 1 is Type 1 and 2 is TrueType; a nonzero cid loads the font as a CID font.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFText_LoadFont(IntPtr document, byte[] data, uint size, int fontType, int cid);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFPageObj_CreateTextObj(IntPtr document, IntPtr font, float fontSize);
    /// <summary>
    /// Closes the handle that FPDFText_LoadFont returned.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern void FPDFFont_Close(IntPtr font);
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFText_GetTextObject(IntPtr textPage, int index);
    /// <summary>
    /// Returns the byte length of the UTF-16LE text including its terminator; a zero length can be
    /// used to query the size first.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern UIntPtr FPDFTextObj_GetText(IntPtr textObject, IntPtr textPage, byte[] buffer, UIntPtr length);
    /// <summary>
    /// Returns -1 when no character lies within the tolerances of the point.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFText_GetCharIndexAtPos(IntPtr textPage, double x, double y, double xTolerance, double yTolerance);
    /// <summary>
    /// The viewport and rotate arguments must match those used for rendering, so that device pixels
    /// map back to the same page points.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_DeviceToPage(IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int deviceX, int deviceY, out double pageX, out double pageY);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDF_PageToDevice(IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, double pageX, double pageY, out int deviceX, out int deviceY);

    /// <summary>
    /// Four corner points in page space, laid out as the C FS_QUADPOINTSF, used for markup
    /// annotations such as highlights.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FS_QUADPOINTSF
    {
        public float x1, y1, x2, y2, x3, y3, x4, y4;
    }

    /// <summary>
    /// Returns an annotation handle that must be released with FPDFPage_CloseAnnot.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern IntPtr FPDFPage_CreateAnnot(IntPtr page, int subtype);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFPage_RemoveAnnot(IntPtr page, int index);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_GetSubtype(IntPtr annot);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_SetRect(IntPtr annot, ref FS_RECTF rect);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_GetRect(IntPtr annot, out FS_RECTF rect);
    /// <summary>
    /// type 0 sets the annotation colour and type 1 its interior colour; each channel ranges from 0
    /// to 255.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_SetColor(IntPtr annot, int type, uint r, uint g, uint b, uint a);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_SetBorder(IntPtr annot, float horizontalRadius, float verticalRadius, float borderWidth);
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_AppendAttachmentPoints(IntPtr annot, ref FS_QUADPOINTSF quadPoints);
    /// <summary>
    /// Returns the index of the new stroke, or -1 on failure.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv)] public static extern int FPDFAnnot_AddInkStroke(IntPtr annot, FS_POINTF[] points, UIntPtr pointCount);
    /// <summary>
    /// The Unicode CharSet is overridden per parameter: key goes as ANSI and value as UTF-16.
    /// </summary>
    [DllImport(Lib, CallingConvention = Conv, CharSet = CharSet.Unicode)] public static extern int FPDFAnnot_SetStringValue(IntPtr annot, [MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPWStr)] string value);
}
