using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ELTENOR.WPFLibrary
{
    public static class WPFUtils
    {
        /// <summary>
        /// True when every given key is held down now.
        /// </summary>
        public static bool AllKeysDown(params Key[] keys)
        {
            return keys.All(key => Keyboard.IsKeyDown(key));
        }

        /// <summary>
        /// The nearest ancestor of type T in the visual tree, or null; the element itself is not
        /// considered.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : _GetParent(child);
            while (parent != null)
            {
                if (parent is T found)
                    return found;
                parent = _GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// The first ScrollViewer in the control's visual tree (normally the one its template
        /// holds), or null before the template is applied.
        /// </summary>
        public static ScrollViewer GetScrollViewer(this ItemsControl itemsControl)
        {
            return FindVisualChild<ScrollViewer>(itemsControl);
        }

        /// <summary>
        /// The first descendant of type T (as FindVisualChild), or null before the element's
        /// template is applied.
        /// </summary>
        public static T GetVisualDescendantByType<T>(this DependencyObject element) where T : DependencyObject
        {
            return FindVisualChild<T>(element);
        }

        /// <summary>
        /// The first descendant of type T, searched level by level.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                if (VisualTreeHelper.GetChild(parent, i) is T found)
                    return found;
            }
            for (int i = 0; i < count; i++)
            {
                T found = FindVisualChild<T>(VisualTreeHelper.GetChild(parent, i));
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Elements outside the visual tree (content elements) go up through the logical tree.
        /// </summary>
        private static DependencyObject _GetParent(DependencyObject child)
        {
            return (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
                ? VisualTreeHelper.GetParent(child)
                : LogicalTreeHelper.GetParent(child);
        }
    }
}
