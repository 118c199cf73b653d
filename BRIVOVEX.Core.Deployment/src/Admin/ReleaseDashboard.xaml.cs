/*
 * A dashboard that lists releases in a grid and turns ribbon buttons, grid double-clicks and the
 * portal "Copy" command into ReleaseManager calls on the selected rows. Each action reads the
 * selected DataRows and passes each row's "Release_ReleaseKey" to a new ReleaseManager. Create,
 * open and copy go through DispatchLauncher, while deactivate runs directly. As IDashboard it
 * hands its ribbon to the host as header content, detaching it from its own layout once; as
 * IPortalView it supports only "Copy", which PortalViewActivate enables on the controller that
 * PortalViewInitialize must supply first.
 */
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Data;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for ReleaseDashboard.xaml
    /// </summary>
    public partial class ReleaseDashboard :
        UserControl,
        IPortalView,
        IDashboard
    {
        /// <summary>
        /// Assigned only by PortalViewInitialize; PortalViewActivate dereferences it, so
        /// initialization has to come before activation.
        /// </summary>
        private IPortalController _portalController;
        /// <summary>
        /// Cached ribbon once it has been detached; while null, ribbonView is still a child of grd.
        /// </summary>
        private FrameworkElement _header = null;
        private HotkeyCommands _hotkey = new HotkeyCommands();

        public ReleaseDashboard()
        {
            this.InitializeComponent();
            // Loads the grid at construction with false; the Refresh button passes true instead.
            grid.RefreshGrid(false);
        }

        public HotkeyCommands HotKeys { get { return _hotkey; } }

        #region Header / Ribbon Handlers

        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(CreateRelease, true);
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenRelease, true);
        }

        private void cmdDeactivate_Click(object sender, RoutedEventArgs e)
        {
            DeactivateRelease();
        }

        private void cmdCopy_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(CopyRelease, true);
        }

        private void cmdRefresh_Click(object sender, RoutedEventArgs e)
        {
            grid.RefreshGrid(true);
        }

        #endregion

        #region Grid Handlers

        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            DispatchLauncher.Launch(OpenRelease, true);
        }

        private void DeactivateRelease()
        {
            DataRow[] drs = grid.GetSelectedRows();

            // With nothing selected the method returns before asking for confirmation.
            if (drs.Length == 0) return;

            // Only an explicit No cancels; any other dialog result goes ahead.
            if (MsgBox.Show("Are you sure you wish to deactivate the selected items?", "Confirm Deactivation", MessageBoxButton.YesNo) == MessageBoxResult.No) return;

            try
            {
                // The finally block clears the wait cursor even if a Deactivate call throws
                // partway, in which case rows before it are already deactivated.
                Mouse.OverrideCursor = Cursors.Wait;
                foreach (DataRow dr in drs)
                {
                    ReleaseManager rm = new ReleaseManager();
                    rm.Deactivate(dr["Release_ReleaseKey"]);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        private void OpenRelease()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The selection is read inside the try, so the early return below still passes
                // through finally and resets the cursor.
                DataRow[] drs = grid.GetSelectedRows();

                if (drs.Length == 0) return;

                foreach (DataRow dr in drs)
                {
                    ReleaseManager um = new ReleaseManager();
                    // One Open call per selected row, so selecting three releases opens three of
                    // them.
                    um.Open(false, dr["Release_ReleaseKey"]);
                }
            }
            finally 
            {
                Mouse.OverrideCursor = null;
            }

        }

        private void CreateRelease()
        {
            ReleaseManager um = new ReleaseManager();
            
            um.Create();
        }

        private void CopyRelease()
        {
            DataRow[] drs = grid.GetSelectedRows();

            if (drs.Length == 0) return;

            // Unlike deactivate and open, copying sets no wait cursor.
            if (MsgBox.Show("Are you sure you wish to copy the selected items?", "Confirm Copy", MessageBoxButton.YesNo) == MessageBoxResult.No) return;

            foreach (DataRow dr in drs)
            {
                ReleaseManager rm = new ReleaseManager();
                rm.Copy(dr["Release_ReleaseKey"]);
            }
        }

        

        #endregion

        #region IPortalView
        public bool SupportsPortalCommand(string command)
        {
            // Only "Copy" is reported as supported; every other command returns false.
            switch (command)
            {
                case "Copy":
                    return true;
            }

            return false;
        }

        public void ExecutePortalCommand(string command, params object[] args)
        {
            // Commands other than "Copy" are ignored without error.
            switch (command)
            {
                case "Copy":
                    CopyRelease();
                    break;
            }
        }

        public void PortalViewActivate()
        {
            _portalController.EnableCommand("Copy");
        }

        public void PortalViewDeactivate()
        {

        }

        public void PortalViewInitialize(IPortalController PortalController)
        {
            _portalController = PortalController;
        }
        #endregion

        #region IDashboard
        public FrameworkElement GetHeaderContent()
        {
            // The first call moves ribbonView out of grd and caches it, so later calls return the
            // cached element without removing it again.
            if (_header == null)
            {
                _header = ribbonView;
                grd.Children.Remove(this.ribbonView);
            }
            return _header;
        }

        public FrameworkElement GetContent()
        {
            // Called for its side effect, so the ribbon is detached from grd before the control
            // itself is returned as content.
            GetHeaderContent();
            return this;
        }

        public int DisplayOrder { get { return 1; } }

        public void BindHotkeys(FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }
        #endregion
    }
}
