// Stand-in for HandyControl's ScrollViewer: the plain WPF scroll viewer.
namespace HandyControl.Controls
{
    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
    }
}
