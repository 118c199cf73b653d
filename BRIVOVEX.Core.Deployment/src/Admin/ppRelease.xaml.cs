/*
 * An editor part for a single release row and its child tables (lookups, permissions, deployment
 * links, module links), bound through CollectionViewSource resources. The constructor hands
 * Helpers3.GetAllReleases to DispatchLauncher and defers setup to the first Loaded event, where
 * the release table is taken from "cvsRelease", the child view sources are pointed at tables of
 * the same dataset and a CancelTracker starts on the current row. Toolbar commands delegate
 * saving, deploying and clearing versions to the ReleaseManager assigned through Manager, while
 * the add and remove buttons edit child rows in place. CancelPart deletes a new row or rolls back
 * an existing one, and ClosePart drops the tracker, manager and data.
 */
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;
using System.Data;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Interaction logic for ppRelease.xaml
    /// </summary>
    public partial class ppRelease : 
        UserControl, 
        IPart,
        ISupportHeader
    {
        private ReleaseManager _manager;
        private CancelTracker _cancelTracker;
        /// <summary>
        /// Shown until PartTitle is assigned.
        /// </summary>
        private string _title = "Release Editor";
        private dsdRelease.ReleaseDataTable _data;
        /// <summary>
        /// Keeps the Loaded setup from running more than once for this instance.
        /// </summary>
        private bool _isLoaded = false;

        public ppRelease()
        {
            this.InitializeComponent();
            DispatchLauncher.Launch(delegate()
            {
                Helpers3.GetAllReleases();
            }, true);

            Loaded += new RoutedEventHandler(ppRelease_Loaded);
        }

        private void ppRelease_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is unsubscribed and the flag set, so later Loaded events do nothing.
            Loaded -= new RoutedEventHandler(ppRelease_Loaded);
            if (_isLoaded) return;
            _isLoaded = true;

            IDeployment3 wcf = WCF.Create<IDeployment3>();

            DataSetHelper.SetPartView(this, (CollectionViewSource)FindResource("cvsRelease"));

            // IsNewRow is read just below, so the host has to set it before the part is loaded.
            _data = DataSetHelper.GetDataTableFromViewSource<dsdRelease.ReleaseDataTable>((CollectionViewSource)FindResource("cvsRelease"));
            // Only a new release's key may be entered; an existing release keeps its key.
            txtKey.IsReadOnly = !IsNewRow;

            // The child view sources are bound to tables in the same dataset as _data, so rows
            // added by the buttons below show up in their lists.
            DataSetHelper.SetDataSource(FindResource("cvsReleaseLookup"), ((dsdRelease)_data.DataSet).ReleaseLookup);
            DataSetHelper.SetDataSource(FindResource("cvsReleasePermissions"), ((dsdRelease)_data.DataSet).ReleasePermission);
            DataSetHelper.SetDataSource(FindResource("cvsDeploymentLink"), ((dsdRelease)_data.DataSet).ReleaseDeploymentLink);
            DataSetHelper.SetDataSource(FindResource("cvsModuleLink"), ((dsdRelease)_data.DataSet).ReleaseModuleLink);
            DataSetHelper.SetDataSource(FindResource("cvsPermissions"), Cache.GetPermissionList(false).Permission);
            
            // Any earlier tracker is disposed before a new one is created on the current row;
            // CancelPart's Rollback relies on this tracker, so for an existing row Loaded must
            // have run first.
            if (_cancelTracker!=null) _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        #region ISupportHeader
        public FrameworkElement GetHeaderContent()
        {
            // Unlike the dashboard, nothing is cached here: each call removes ribbonView from grd
            // and returns it.
            this.grd.Children.Remove(this.ribbonView);
            return this.ribbonView;
        }
        #endregion

        #region IPart
        public event EventHandler PartTitleChanged;

        public string PartTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Raised only when a handler is attached.
                if (PartTitleChanged != null) PartTitleChanged(this, new EventArgs());
            }
        }

        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                // A direct cast, so assigning a manager that is not a ReleaseManager throws
                // InvalidCastException.
                _manager = (ReleaseManager)value;
            }
        }

        public bool ClosePart()
        {
            // Closing always succeeds and releases the references, so the part cannot be used
            // again afterwards.
            if (_cancelTracker!= null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            _data = null;

            return true;
        }

        public bool IsNewRow { get; set; }
        public void CancelPart()
        {
            // A new row is deleted outright, while an existing row is reverted through the
            // tracker.
            if (IsNewRow)
            {
                GetCurrentRow().Delete();
            }
            else
            {
                _cancelTracker.Rollback();
            }
        }
        #endregion

        public dsdRelease.ReleaseRow GetCurrentRow()
        {
            // Returns the current row of the cvsRelease view, which the child-row buttons use as
            // the parent.
            return DataSetHelper.GetDataRowFromViewSource<dsdRelease.ReleaseRow>((CollectionViewSource)FindResource("cvsRelease"));
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            // Save is passed true; the work happens in the manager.
            _manager.Save(true);
        }

        private void cmdDeployFiles_Click(object sender, RoutedEventArgs e)
        {
            _manager.DeployFiles();
        }

        private void cmdUpdateDeployments_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void cmdClearFileInfo_Click(object sender, RoutedEventArgs e)
        {
            _manager.ClearVersions();
        }

        /// <summary>
        /// Adds a lookup row under the current release with both text values empty.
        /// </summary>
        private void btnAddLookup_Click(object sender, RoutedEventArgs e)
        {
            ((dsdRelease)_data.DataSet).ReleaseLookup.AddReleaseLookupRow(GetCurrentRow(), "", "");
        }

        private void btnAddDeployment_Click(object sender, RoutedEventArgs e)
        {
            // The next PushOrder is one above the highest among rows not deleted or detached: with
            // live orders 1 and 3 it is 4, and with no rows, or only deleted ones,
            // DefaultIfEmpty(0) makes it 1.
            int count = (_manager.Data.ReleaseDeploymentLink.Count > 0) ? ( from x in _manager.Data.ReleaseDeploymentLink where !(x.RowState == DataRowState.Deleted || x.RowState == DataRowState.Detached) select x.PushOrder).DefaultIfEmpty(0).Max() + 1 : 1;
            ((dsdRelease)_data.DataSet).ReleaseDeploymentLink.AddReleaseDeploymentLinkRow(GetCurrentRow(), -1, count);
        }

        private void btnRemoveLookup_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the item's DataRowView; Delete marks an existing row deleted
            // and drops a row that was only added, as DataRow.Delete does.
            DataRowView drv = ((Button)sender).Tag as DataRowView;
            drv.Row.Delete();
        }

        private void btnRemoveDeployment_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = ((Button)sender).Tag as DataRowView;
            drv.Row.Delete();
        }

        /// <summary>
        /// New permission rows start with the value "Public".
        /// </summary>
        private void btnAddPermission_Click(object sender, RoutedEventArgs e)
        {
            ((dsdRelease)_data.DataSet).ReleasePermission.AddReleasePermissionRow(GetCurrentRow(), "Public");
        }

        private void btnRemovePermission_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = ((Button)sender).Tag as DataRowView;
            drv.Row.Delete();
        }

        /// <summary>
        /// A new module link defaults to the first module returned by Helpers3.GetAllModules().
        /// </summary>
        private void btnAddModule_Click(object sender, RoutedEventArgs e)
        {
            ((dsdRelease)_data.DataSet).ReleaseModuleLink.AddReleaseModuleLinkRow(Helpers3.GetAllModules().Module[0].ModuleKey, GetCurrentRow());
        }
    }
}
