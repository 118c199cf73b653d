/*
 * Portal view that lists deployments in a grid and turns button clicks, double-clicks and portal
 * commands into DeploymentManager calls. Each action builds a fresh DeploymentManager and passes
 * it the Deployment_DeploymentID value of a selected grid row. New, open and copy go through
 * DispatchLauncher, while delete and merge run directly. The portal host calls
 * PortalViewInitialize to supply the controller, and activation then enables the Copy and Merge
 * commands. The ribbon defined in the XAML is detached and handed to the host as header content.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : UserControl, IPortalView, IDashboard
    {
        /// <summary>
        /// Set only by PortalViewInitialize; PortalViewActivate dereferences it, so initialization
        /// must come first.
        /// </summary>
        private IPortalController _portalController;

        /// <summary>
        /// Caches the ribbon after GetHeaderContent detaches it, so it is removed from grd only
        /// once.
        /// </summary>
        FrameworkElement _header = null;
        HotkeyCommands _hotkey = new HotkeyCommands();
        MergeDeployments _mergeDeployments;
        #region ctor
        public Dashboard()
        {
            InitializeComponent();

            grid.RefreshGrid(false);
        }
        public HotkeyCommands HotKeys { get { return _hotkey; } }
        #endregion
        #region Button Clicks
        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(CreateDeployment, true);
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenDeployment, true);
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteDeployment();
        }

        private void cmdMerge_Click(object sender, RoutedEventArgs e)
        {
            MergeDeployments();
        }

        private void cmdCopy_Click(object sender, RoutedEventArgs e)
        {
            DispatchLauncher.Launch(CopyDeployment, true);
        }

        private void cmdRefresh_Click(object sender, RoutedEventArgs e)
        {
            grid.RefreshGrid(true);
        }
        #endregion
        #region Grid Events
        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            DispatchLauncher.Launch(OpenDeployment, true);
        }
        #endregion
        #region Operations

        private void DeleteDeployment()
        {
            DataRow[] selectedRows = grid.GetSelectedRows();
            // With no selection the method returns before the confirmation is even shown.
            if (selectedRows.Length == 0) return;

            MessageBoxResult result = MsgBox.Show("Are you sure you want to delete the selected item(s)?", "Confirm Delete", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.No) return;

            try
            {
                // The wait cursor is cleared in finally, so a delete that throws does not leave it
                // stuck.
                Mouse.OverrideCursor = Cursors.Wait;
                foreach (DataRow row in selectedRows)
                {
                    // One manager per row; the grid is reloaded after each delete, so it already
                    // reflects earlier deletes if a later one throws.
                    var mgr = new DeploymentManager();
                    mgr.Delete(row["Deployment_DeploymentID"]);
                    grid.RefreshGrid(true);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void OpenDeployment()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                DataRow[] selectedRows = grid.GetSelectedRows();
                if (selectedRows.Length == 0) return;

                // Each selected row gets its own manager; DeploymentManager.Open brings an already
                // open deployment into view instead of loading it a second time.
                foreach (DataRow row in selectedRows)
                {
                    var mgr = new DeploymentManager();
                    mgr.Open(false, row["Deployment_DeploymentID"]);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void CreateDeployment()
        {
            var mgr = new DeploymentManager();
            mgr.Create();
        }

        private void CopyDeployment()
        {
            DataRow[] selectedRows = grid.GetSelectedRows();
            if (selectedRows.Length == 0) return;

            MessageBoxResult result = MsgBox.Show("Are you sure you wish to copy the selected items?", "Confirm Copy", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.No) return;

            foreach (DataRow row in selectedRows)
            {
                var mgr = new DeploymentManager();
                mgr.Copy(row["Deployment_DeploymentID"]);
            }
        }

        private void MergeDeployments()
        {
            // A new merge window replaces the field on each call; with no selection it is created
            // but never shown.
            _mergeDeployments = new MergeDeployments();

            DeploymentManager mgr = new DeploymentManager();
            DataRow[] selectedRows = grid.GetSelectedRows();

            if (selectedRows.Length == 0) return;
            foreach (DataRow row in selectedRows)
            {
                // The ID column value must be a boxed long for this unboxing cast to succeed.
                this._mergeDeployments.LoadDeployment((long)row["Deployment_DeploymentID"]);
            }
            this._mergeDeployments.Show();
        }

        #endregion
        #region IPortalView
        /// <summary>
        /// Only Copy and Merge are claimed; ExecutePortalCommand handles the same two names and
        /// ignores args.
        /// </summary>
        public bool SupportsPortalCommand(string command)
        {
            switch (command)
            {
                case "Copy":
                    return true;
                case "Merge":
                    return true;
            }
            return false;
        }
        public void ExecutePortalCommand(string command, params object[] args)
        {
            switch (command)
            {
                case "Copy":
                    CopyDeployment();
                    break;
                case "Merge":
                    MergeDeployments();
                    break;
            }
        }

        public void PortalViewActivate()
        {
            _portalController.EnableCommand("Copy");
            _portalController.EnableCommand("Merge");
        }

        public void PortalViewDeactivate()
        {
        }

        public void PortalViewInitialize(IPortalController portalController)
        {
            _portalController = portalController;
        }

        public FrameworkElement GetHeaderContent()
        {
            // A WPF element can have only one parent, so the ribbon is taken out of grd before the
            // host places it in the header; later calls return the cached element.
            if (_header == null)
            {
                _header = this.ribbonView;
                grd.Children.Remove(this.ribbonView);
            }
            return _header;
        }

        public FrameworkElement GetContent()
        {
            // Called first so the ribbon is already detached from grd when the host places this
            // control.
            GetHeaderContent();
            return this;
        }

        public int DisplayOrder
        {
            get { return 1; }
        }
        #endregion
        #region IHotkeys
        public void BindHotkeys(FrameworkElement parent)
        {
            this.HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            this.HotKeys.UnbindCommands();
        }
        #endregion
    }
}
