// Replacement of the Aero library's collection and helper extensions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Aero
{
    public class ContextSet<T> : ObservableCollection<T>
    {
        public ContextSet() { }
        public ContextSet(IEnumerable<T> items) : base(items) { }
    }

    public static class Sugar
    {
        public static T Of<T>(this object value)
        {
            return (T)value;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }

        public static ContextSet<T> ToSet<T>(this IEnumerable<T> items)
        {
            return new ContextSet<T>(items);
        }

        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>The parents of the element, nearest first, of that type.</summary>
        public static IEnumerable<T> GetVisualAncestors<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
                if (parent is T) yield return (T)parent;
        }
    }
}
