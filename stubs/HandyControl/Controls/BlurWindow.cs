// Stand-in for HandyControl's BlurWindow: a plain WPF window, without the blurred backdrop.
using System.Windows;

namespace HandyControl.Controls
{
    public class BlurWindow : Window
    {
    }
}
