// Stand-in for the outside library SharpVectors, which no registry serves: the settings that its
// callers hand to FileSvgReader. They set none, so the reader's own way is the only one.
namespace SharpVectors.Renderers.Wpf
{
    public class WpfDrawingSettings
    {
    }
}
