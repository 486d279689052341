// Stand-in for the outside library DrawTools (see DrawToolType.cs): finding an element by name in
// the visual tree below another.
using System.Windows;
using System.Windows.Media;

namespace DrawTools.Utils
{
    public static class TreeHelper
    {
        /// <summary>
        /// The first element of type T named childName below parent, depth first; any element of
        /// type T when childName is empty; null when there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
                    return found;
                T below = FindChild<T>(child, childName);
                if (below != null)
                    return below;
            }
            return null;
        }
    }
}
