// Stand-in for Telerik UI for WPF, written from the calls this program makes (BRIVOVEX).
// Not Telerik's code: only the types and members that BRIVOVEX's C# and XAML use, on plain WPF bases.

using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// ParentOfType&lt;T&gt;(): the nearest ancestor of type T, walking the visual tree (the logical
    /// parent where there is no visual one); null when there is none.
    /// </summary>
    public static class ParentOfTypeExtensions
    {
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = GetParent(element);
            while (parent != null && !(parent is T))
                parent = GetParent(parent);
            return (T)parent;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = (element is Visual || element is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
