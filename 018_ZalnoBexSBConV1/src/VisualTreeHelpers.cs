using System.Windows;
using System.Windows.Media;

namespace ZalnoBex.SBConV1
{
    /// <summary>Finds elements inside a list item's template.</summary>
    public static class VisualTreeHelpers
    {
        /// <summary>The first descendant of type T, depth first; null when there is none.</summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
