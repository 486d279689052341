// Stand-in for Aspose.Slides (a commercial PowerPoint library that no registry serves), with the
// members the WinForms form calls. PowerPoint rendering has no served package here: opening a
// presentation says so by throwing NotSupportedException, which the form's worker catches and logs.
using System;

namespace Aspose.Slides
{
    public class Presentation
    {
        public Presentation(string fileName)
        {
            throw new NotSupportedException("PowerPoint rendering is not available in this build: " + fileName);
        }

        public void Save(string fileName, Export.SaveFormat format)
        {
            throw new NotSupportedException("PowerPoint rendering is not available in this build.");
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pdf
    }
}
