using System;

namespace PDFConverter.Pdf.Wpf
{
    /// <summary>How the editor sizes its pages: at <c>Zoom</c>, or to the width or height of its view.</summary>
    public enum SizeModes
    {
        Zoom,
        FitWidth,
        FitHeight,
    }

    /// <summary>The editor's page layout: one or two pages a row, one spread at a time or all in one scroll.</summary>
    [Flags]
    public enum ViewModes
    {
        Single = 1,
        Double = 2,
        Continuous = 4,
        SingleContinuous = Single | Continuous,
        DoubleContinuous = Double | Continuous,
    }

    /// <summary>Border style of a drawn annotation (/BS /S).</summary>
    public enum BorderStyles
    {
        NONE,
        Solid,
        Dashed,
    }

    /// <summary>Line ending of a line annotation (/LE).</summary>
    public enum LineEndingStyles
    {
        NONE,
        OpenArrow,
        ClosedArrow,
    }
}
