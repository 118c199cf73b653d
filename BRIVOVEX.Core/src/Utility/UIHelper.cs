using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Viewer;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Walks the visual tree: parents, children, the viewer an element belongs to.
    /// </summary>
    public static class UIHelper
    {
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);
            while (parent != null && !(parent is T))
                parent = GetParent(parent);
            return parent as T;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
                return null;
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child);
            var contentElement = child as FrameworkContentElement;
            return contentElement != null ? contentElement.Parent : LogicalTreeHelper.GetParent(child);
        }

        /// <summary>
        /// The viewer whose window holds the element or, for a window not yet shown, the viewer whose
        /// window runs on the element's dispatcher thread.
        /// </summary>
        public static ViewerBase TryFindViewer(DependencyObject element)
        {
            var window = element as Window ?? Window.GetWindow(element);
            var viewers = ViewerBase.RegisteredViewers.ToList();
            return viewers.FirstOrDefault(v => v.MainWindow != null && v.MainWindow == window)
                ?? viewers.FirstOrDefault(v => v.MainWindow != null && v.MainWindow.Dispatcher == element.Dispatcher);
        }

        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return FindVisualChildren<T>(parent).FirstOrDefault();
        }

        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    yield return (T)child;
                foreach (var descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>The size the element wants within the available space, at least the given minimum.</summary>
        public static Size Size(FrameworkElement element, Size available, double minWidth, double minHeight)
        {
            element.Measure(available);
            return new Size(System.Math.Max(element.DesiredSize.Width, minWidth), System.Math.Max(element.DesiredSize.Height, minHeight));
        }

        /// <summary>Asks every part in the container to close; false as soon as one refuses.</summary>
        public static bool CloseChildrenParts(Panel container)
        {
            foreach (var part in container.Children.OfType<IPart>().ToList())
            {
                if (!part.ClosePart())
                    return false;
            }
            return true;
        }
    }
}
