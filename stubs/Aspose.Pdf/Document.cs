// Stand-in for Aspose.Pdf (a commercial PDF library that no registry serves), with the members the
// WinForms form calls. A document is a list of pages: pages read from a PDF file, and new pages whose
// paragraphs (images, text) are laid out top to bottom and flow onto further pages. Saving hands the work
// on to PDFsharp (page import, drawing, AES encryption). Loading other formats (CGM, EPUB, HTML, MHT,
// PCL, SVG, LaTeX, XPS) and saving as Word have no served package here: they throw NotSupportedException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public enum SaveFormat
    {
        Pdf,
        Doc
    }

    [Flags]
    public enum Permissions
    {
        PrintDocument = 1 << 2,
        ModifyContent = 1 << 3,
        ExtractContent = 1 << 4,
        ModifyTextAnnotations = 1 << 5
    }

    public enum CryptoAlgorithm
    {
        AESx128
    }

    public class Document
    {
        private string _userPassword;
        private string _ownerPassword;
        private Permissions _permissions;
        private bool _encrypt;

        public Document()
        {
            Pages = new PageCollection();
        }

        public Document(string filename) : this()
        {
            PdfDocument source = PdfReader.Open(filename, PdfDocumentOpenMode.Import);
            foreach (PdfPage page in source.Pages)
            {
                Pages.Add(new Page(page));
            }
        }

        public Document(string filename, LoadOptions options) : this()
        {
            throw new NotSupportedException(options.GetType().Name + ": this format can not be read in this build: " + filename);
        }

        public PageCollection Pages { get; }

        /// <summary>
        /// Unlike Aspose.Pdf, which picks the cipher from cryptoAlgorithm, this stub ignores that
        /// argument: Compose always asks PDFsharp for AES. Nothing is encrypted at this point; the
        /// settings are only stored and take effect when Save calls Compose.
        /// </summary>
        public void Encrypt(string userPassword, string ownerPassword, Permissions permissions, CryptoAlgorithm cryptoAlgorithm)
        {
            _userPassword = userPassword ?? "";
            _ownerPassword = ownerPassword ?? "";
            _permissions = permissions;
            _encrypt = true;
        }

        public void Save(string outputFileName)
        {
            Save(outputFileName, SaveFormat.Pdf);
        }

        public void Save(string outputFileName, SaveFormat format)
        {
            if (format != SaveFormat.Pdf)
            {
                throw new NotSupportedException("Saving as " + format + " is not available in this build.");
            }
            Compose().Save(outputFileName);
        }

        public void Save(string outputFileName, SaveOptions options)
        {
            throw new NotSupportedException(options.GetType().Name + " is not available in this build.");
        }

        internal void Save(Stream stream)
        {
            Compose().Save(stream, false);
        }

        private PdfDocument Compose()
        {
            PdfDocument output = new PdfDocument();
            foreach (Page page in Pages)
            {
                PdfPage target = page.Source != null ? output.AddPage(page.Source) : output.AddPage();
                if (page.Paragraphs.Count > 0)
                {
                    using (PageFlow flow = new PageFlow(output, target))
                    {
                        foreach (BaseParagraph paragraph in page.Paragraphs)
                        {
                            paragraph.Draw(flow);
                        }
                    }
                }
            }

            if (_encrypt)
            {
                output.SecurityHandler.SetEncryptionToV4UsingAES(true);
                output.SecuritySettings.UserPassword = _userPassword;
                output.SecuritySettings.OwnerPassword = _ownerPassword;
                // Aspose.Pdf has separate flags for printing quality, document assembly and form
                // filling. This Permissions enum lacks them, so full-quality print follows
                // PrintDocument, assembly follows ModifyContent and form filling follows
                // ModifyTextAnnotations.
                output.SecuritySettings.PermitPrint = (_permissions & Permissions.PrintDocument) != 0;
                output.SecuritySettings.PermitFullQualityPrint = (_permissions & Permissions.PrintDocument) != 0;
                output.SecuritySettings.PermitModifyDocument = (_permissions & Permissions.ModifyContent) != 0;
                output.SecuritySettings.PermitAssembleDocument = (_permissions & Permissions.ModifyContent) != 0;
                output.SecuritySettings.PermitExtractContent = (_permissions & Permissions.ExtractContent) != 0;
                output.SecuritySettings.PermitAnnotations = (_permissions & Permissions.ModifyTextAnnotations) != 0;
                output.SecuritySettings.PermitFormsFill = (_permissions & Permissions.ModifyTextAnnotations) != 0;
            }
            return output;
        }
    }

    /// <summary>Pages of a document, numbered from 1.</summary>
    public class PageCollection : IEnumerable<Page>
    {
        private readonly List<Page> _pages = new List<Page>();

        public int Count => _pages.Count;

        public Page this[int index] => _pages[index - 1];

        public Page Add()
        {
            Page page = new Page(null);
            _pages.Add(page);
            return page;
        }

        /// <summary>Adds a copy of a page (of this or another document) at the end.</summary>
        public Page Add(Page page)
        {
            Page copy = new Page(page.Source);
            copy.Paragraphs.AddRange(page.Paragraphs);
            _pages.Add(copy);
            return copy;
        }

        public void Add(PageCollection pages)
        {
            foreach (Page page in new List<Page>(pages))
            {
                Add(page);
            }
        }

        public IEnumerator<Page> GetEnumerator() => _pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Page
    {
        internal Page(PdfPage source)
        {
            Source = source;
        }

        /// <summary>The page read from a PDF file, or null for a new blank page.</summary>
        internal PdfPage Source { get; }

        public Paragraphs Paragraphs { get; } = new Paragraphs();
    }

    public class Paragraphs : List<BaseParagraph>
    {
    }

    public abstract class BaseParagraph
    {
        internal abstract void Draw(PageFlow flow);
    }

    public abstract class LoadOptions
    {
    }

    public class CgmLoadOptions : LoadOptions
    {
    }

    public class EpubLoadOptions : LoadOptions
    {
    }

    public class HtmlLoadOptions : LoadOptions
    {
    }

    public class MhtLoadOptions : LoadOptions
    {
    }

    public class PclLoadOptions : LoadOptions
    {
    }

    public class SvgLoadOptions : LoadOptions
    {
    }

    public class LatexLoadOptions : LoadOptions
    {
    }

    public class XpsLoadOptions : LoadOptions
    {
    }

    public abstract class SaveOptions
    {
    }

    public class DocSaveOptions : SaveOptions
    {
        public enum DocFormat
        {
            Doc,
            DocX
        }

        public DocFormat Format { get; set; }
    }
}
