using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Common.Core
{
    /// <summary>
    /// Visual tree searches.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// All visual descendants of obj that are of the given type.
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj, Type typename) where T : DependencyObject
        {
            List<T> result = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T item && typename.IsInstanceOfType(child))
                {
                    result.Add(item);
                }
                result.AddRange(GetChildObjects<T>(child, typename));
            }
            return result;
        }
    }
}
