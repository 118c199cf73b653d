/*
 * Supplies toolbar descriptions and receives the ToolBarItem that was clicked.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportToolbar
    {
        ToolBarInfo[] GetToolbarInfo();
        void ToolbarItemClicked(ToolBarItem Item);
    }
}
