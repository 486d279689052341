// Stand-in for Aspose.Words (a commercial Word library that no registry serves), with the members the
// WinForms form calls. Word rendering (to PDF or to page images) has no served package here: opening a
// document says so by throwing NotSupportedException, which the form's workers catch and log.
using System;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Jpeg
    }

    public class Document
    {
        public Document(string fileName)
        {
            throw new NotSupportedException("Word rendering is not available in this build: " + fileName);
        }

        public int PageCount { get; }

        public void Save(string fileName)
        {
            throw new NotSupportedException("Word rendering is not available in this build.");
        }

        public void Save(string fileName, Saving.ImageSaveOptions saveOptions)
        {
            throw new NotSupportedException("Word rendering is not available in this build.");
        }
    }
}

namespace Aspose.Words.Saving
{
    public class ImageSaveOptions
    {
        public ImageSaveOptions(SaveFormat saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public SaveFormat SaveFormat { get; }
        public float Resolution { get; set; }
        public bool PrettyFormat { get; set; }
        public bool UseAntiAliasing { get; set; }
        public int PageIndex { get; set; }
    }
}
