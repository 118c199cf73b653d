using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Binding chores of the presenter views: focusing the field bound to a view model property, and
    /// writing a window's pending binding values to their sources.
    /// </summary>
    public static class BindingHelper
    {
        /// <summary>
        /// Focuses the first focusable element of the view that is bound to propertyName of the
        /// view's DataContext; nothing happens when none is.
        /// </summary>
        public static void SetFocusTo(UserControl view, string propertyName)
        {
            List<object> sources = new List<object>();
            DependencyObjectHelper.GetBindingSourcesRecursive(view.DataContext, propertyName, view, sources);

            UIElement element = sources.OfType<UIElement>().FirstOrDefault(x => x.Focusable);
            if (element != null)
                element.Focus();
        }

        /// <summary>
        /// Writes every binding of the window and its descendants back to its source.
        /// </summary>
        public static void UpdateBindingSources(Window window)
        {
            DependencyObjectHelper.UpdateSourcesRecursive(window);
        }
    }
}
