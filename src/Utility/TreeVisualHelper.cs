using System.Windows;
using System.Windows.Media;

namespace GIF.Client.Utility
{
    /// <summary>
    /// Visual tree look-ups used by the views.
    /// </summary>
    public static class TreeVisualHelper
    {
        /// <summary>
        /// The nearest ancestor of type T, the element itself included, or null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element as T;
        }

        /// <summary>
        /// The horizontal scale of the element's render transform; 1 when it is not scaled.
        /// </summary>
        public static double Scale(UIElement element)
        {
            double scale = element.RenderTransform.Value.M11;
            return scale > 0 ? scale : 1;
        }
    }
}
