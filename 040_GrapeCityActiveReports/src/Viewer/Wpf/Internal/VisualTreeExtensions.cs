using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Walks of the WPF visual tree that the viewer's views use (written for the build: declared nowhere in the
    /// tree; members from their callers).
    /// </summary>
    internal static class VisualTreeExtensions
    {
        /// <summary>The direct visual children of the element.</summary>
        public static IEnumerable<DependencyObject> GetVisualChildren(this DependencyObject element)
        {
            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
            {
                yield return VisualTreeHelper.GetChild(element, i);
            }
        }

        /// <summary>The element and every visual descendant of it (depth first) that is a <typeparamref name="T"/>.</summary>
        public static IEnumerable<T> GetAllVisualChildrenAndSelf<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element is T self)
            {
                yield return self;
            }

            foreach (var child in element.GetVisualChildren())
            {
                foreach (var descendant in child.GetAllVisualChildrenAndSelf<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>The element, then its visual parents up to the root.</summary>
        public static IEnumerable<DependencyObject> GetVisualAncestorsAndSelf(this DependencyObject element)
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current))
            {
                yield return current;
            }
        }

        /// <summary>
        /// The element's bounds in the coordinates of <paramref name="other"/>; null when the two are not in one
        /// visual tree.
        /// </summary>
        public static Rect? GetBoundsRelativeTo(this FrameworkElement element, UIElement other)
        {
            try
            {
                var origin = element.TransformToVisual(other).Transform(new Point(0, 0));
                return new Rect(origin, new Size(element.ActualWidth, element.ActualHeight));
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>Runs the action once, after the next layout pass of the element.</summary>
        public static void InvokeOnLayoutUpdated(this FrameworkElement element, Action action)
        {
            EventHandler handler = null;
            handler = (sender, args) =>
            {
                element.LayoutUpdated -= handler;
                action();
            };
            element.LayoutUpdated += handler;
        }
    }
}
