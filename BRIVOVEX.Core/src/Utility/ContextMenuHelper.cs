using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Helpers for the grids' context menus.
    /// </summary>
    public static class ContextMenuHelper
    {
        /// <summary>
        /// Makes the grid row under a right-click the selected row, so that the context menu's
        /// command acts on it; a row that is already selected keeps the selection as it is.
        /// </summary>
        public static void SetSelectedRow(MouseButtonEventArgs e)
        {
            GridViewRow row = UIHelper.TryFindParent<GridViewRow>(e.OriginalSource as DependencyObject);
            if (row == null || row.IsSelected)
                return;

            GridViewDataControl grid = UIHelper.TryFindParent<GridViewDataControl>(row);
            if (grid != null)
                grid.SelectedItem = row.Item;
        }
    }
}
