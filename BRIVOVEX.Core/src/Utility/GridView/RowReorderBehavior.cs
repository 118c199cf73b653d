using System.Windows;

namespace BRIVOVEX.Core.Utility.GridView
{
    /// <summary>
    /// Row drag-reordering in grids. Close releases what the behaviour holds for the elements under
    /// a closing root; no grid in this program attaches it, so there is nothing to release.
    /// </summary>
    public static class RowReorderBehavior
    {
        public static void Close(DependencyObject root)
        {
        }
    }
}
