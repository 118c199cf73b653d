/*
 * Settings for one docking pane: names and caption text, whether it may close, float or dock, and
 * its initial state, which defaults to shown, unpinned and docked on the right.
 */
using System.Windows;
using Telerik.Windows.Controls.Docking;


namespace BRIVOVEX.Core.Manager
{
    public class DOCKINFO
    {
        public string Name;
        public string Caption;
        public object Header = null;
        public string Description;
        public bool AllowClose = true;
        public bool AllowFloat = true;
        public bool AllowDock = true;
        public bool ShowOnStartup = true;
        public bool IsPinned = false;
        public DockState DockPosition = DockState.DockedRight;
    }
}
