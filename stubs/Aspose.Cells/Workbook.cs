// Stand-in for Aspose.Cells (a commercial Excel library that no registry serves), with the members the
// WinForms form and src/Helper/ExcelPasswordHelper.cs call. Excel reading and rendering have no served
// package here: opening a workbook says so by throwing NotSupportedException, which both callers catch.
// License.SetLicense applies no licence: it only reads the stream it is given.
using System;
using System.IO;

namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Pdf
    }

    public class License
    {
        public void SetLicense(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            stream.CopyTo(Stream.Null);
        }
    }

    public class LoadOptions
    {
        public string Password { get; set; }
    }

    public class WorkbookSettings
    {
        public string Password { get; set; }
    }

    public class Workbook
    {
        public Workbook(string fileName) : this(fileName, new LoadOptions())
        {
        }

        public Workbook(string fileName, LoadOptions loadOptions)
        {
            throw new NotSupportedException("Excel reading and rendering are not available in this build: " + fileName);
        }

        public WorkbookSettings Settings { get; } = new WorkbookSettings();

        public void Save(string fileName)
        {
            throw new NotSupportedException("Excel rendering is not available in this build.");
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            throw new NotSupportedException("Excel rendering is not available in this build.");
        }
    }
}

namespace Aspose.Cells.Rendering
{
    // Imported by src/Convert/ExcelToPDFConver.cs, which calls nothing from it.
    internal static class NamespaceMarker
    {
    }
}
