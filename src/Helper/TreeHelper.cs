using System.Windows;
using System.Windows.Media;

namespace PDFConverter.Helper
{
    /// <summary>
    /// Walks the visual tree of the page lists.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// The nearest ancestor of type T, or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first descendant of type T, depth first, or null.
        /// </summary>
        public static T SearchVisualTree<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is T found)
                    return found;
                var deeper = SearchVisualTree<T>(child);
                if (deeper != null)
                    return deeper;
            }
            return null;
        }
    }
}
