/*
 * Carries one annotation edit from the edit controls to their listener: the page and annotation it
 * belongs to, the chosen color, the line-type settings and an optional command such as "delete".
 */
using System;
using System.Windows.Media;
using PDFConverter.Enums;

namespace PDFConverter.Controls;

public class AnnotDataEventArgs : EventArgs
{
    public int PageIndex { get; }

    public int AnnotIndex { get; }

    public Color Color { get; }

    public Lines LineType { get; }

    /// <summary>
    /// 显示线条类型
    /// </summary>
    public bool ShowLineType { get; set; }

    /// <summary>
    /// 编辑工具命令 delete ...
    /// </summary>
    public string Command { get; set; }

    public AnnotDataEventArgs(int pageIndex, int annotIndex, Color color, bool showLineType, Lines lineType,string command)
    {
        PageIndex = pageIndex;
        AnnotIndex = annotIndex;
        Color = color;
        ShowLineType = showLineType;
        LineType = lineType;
        Command = command;
    }
    
    /// <summary>
    /// Leaves Command null; only the six-argument constructor sets it.
    /// </summary>
    public AnnotDataEventArgs(int pageIndex, int annotIndex, Color color, bool showLineType, Lines lineType)
    {
        PageIndex = pageIndex;
        AnnotIndex = annotIndex;
        Color = color;
        ShowLineType = showLineType;
        LineType = lineType;
    }
}
