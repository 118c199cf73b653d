using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using BRIVOVEX.Core.Part;

namespace BRIVOVEX.Core.Deployment.Admin
{
    /// <summary>
    /// Deployment Part
    /// </summary>
    public partial class ppDeployment : UserControl, IPart, ISupportHeader
    {
        /// <summary>
        /// Assigned through the Manager property, which must happen before Loaded runs because the
        /// Loaded handler reads its data.
        /// </summary>
        private DeploymentManager _manager;
        private CancelTracker _cancelTracker;

        private dsdDeployment3.DeploymentDataTable _data;

        private string _title = "Deployment Editor";

        /// <summary>
        /// Initializes a new instance of the <see cref="ppDeployment"/> class.
        /// </summary>
        public ppDeployment()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ppDeployment_Loaded);
        }

        /// <summary>
        /// Closes the part release data event handlers
        /// </summary>
        /// <returns></returns>
        public bool ClosePart()
        {
            // Detaching the handler releases the part's reference from the shared table.
            if (_data != null)
                _data.RowChanged -= new DataRowChangeEventHandler(Deployment_RowChanged);

            // Dispose runs before the reference is cleared so tracked state is released.
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;

            _manager = null;
            _data = null;
            return true;
        }

        /// <summary>
        /// Handles the Loaded event of the ppDeployment control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ppDeployment_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking keeps binding and tracker setup to a single run, even if the control is
            // loaded again.
            this.Loaded -= new RoutedEventHandler(ppDeployment_Loaded);

            // Bind reference data
            DataSetHelper.SetDataSource(this.FindResource("cvsPermissions"), Cache.GetPermissionList(false).Permission);
            // Reference lookups are bound before the part view so that combo boxes have their
            // items when the row is shown.
            DataSetHelper.SetDataSource(this.FindResource("cvsDeploymentStage"), Helpers3.GetReferenceData().DeploymentStage);
            DataSetHelper.SetDataSource(this.FindResource("cvsDeploymentCheckType"), Helpers3.GetReferenceData().DeploymentCheckType);
            DataSetHelper.SetDataSource(this.FindResource("cvsProfiles"), Cache.GetAvailableProfileInfoList().Profile);
            
            // Bind to part
            DataSetHelper.SetPartView(this, this.FindResource("cvsDeployment"));

            // Get the source table
            _data = _manager.Data.Deployment;
            // Subscribed only after _data is set, and ClosePart removes this same handler.
            _data.RowChanged += new DataRowChangeEventHandler(Deployment_RowChanged);

            // Clean up any prior tracker info
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // Starts a fresh rollback snapshot of the current row each time this setup runs,
            // disposing any earlier tracker first.
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        /// <summary>
        /// Handles the RowChanged event of the Deployment control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataRowChangeEventArgs"/> instance containing the event data.</param>
        private void Deployment_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Refresh if row committed
            if (e.Action == DataRowAction.Commit && e.Row == GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsDeployment"));
        }

        /// <summary>
        /// Gets the current row.
        /// </summary>
        /// <returns></returns>
        public dsdDeployment3.DeploymentRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdDeployment3.DeploymentRow>(this.FindResource("cvsDeployment"));
        }

        #region IPart Members

        /// <summary>
        /// Raised when part title has been changed
        /// </summary>
        public event System.EventHandler PartTitleChanged;

        /// <summary>
        /// Gets or sets the part title.
        /// </summary>
        /// <value>The part title.</value>
        public string PartTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;

                // Raise event
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }

        }

        /// <summary>
        /// Gets or sets the manager.
        /// </summary>
        /// <value>The manager.</value>
        public BRIVOVEX.Core.Manager.ManagerBase Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                // The cast throws if a manager of another type is assigned.
                _manager = (DeploymentManager)value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is new row.
        /// </summary>
        /// <value><c>true</c> if this instance is new row; otherwise, <c>false</c>.</value>
        public bool IsNewRow { get; set; }

        /// <summary>
        /// Cancels this part.
        /// </summary>
        public void CancelPart()
        {
            // A new row is deleted rather than rolled back, because there is no earlier state to
            // restore.
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }

        #endregion

        #region Deployment Files

        /// <summary>
        /// Adds the deployment file.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAddDeploymentFile_Click(object sender, RoutedEventArgs e)
        {
            // The lowest date SQL Server datetime accepts, used to stand for "no date".
            DateTime dbNullValue = new DateTime(1753, 1, 1, 0, 0, 0);

            // Create new record
            dsdDeployment3.DeploymentFileRow dataRow = _manager.Data.DeploymentFile.AddDeploymentFileRow(GetCurrentRow(), 0, "", "", "", "", 0, dbNullValue, "", "", false, false, false, false, dbNullValue);

            // Show part in edit mode
            _manager.ShowPartByDataRow(dataRow, true);
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the grdDeploymentFile control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void grdDeploymentFile_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditDeploymentFile();
        }

        /// <summary>
        /// Handles the Click event of the btnEditDeploymentFile control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnEditDeploymentFile_Click(object sender, RoutedEventArgs e)
        {
            EditDeploymentFile();
        }

        /// <summary>
        /// Edits the deployment file.
        /// </summary>
        private void EditDeploymentFile()
        {
            // Get selected item
            DataRowView selectedItem = (DataRowView)grdDeploymentFile.SelectedItem;
            // Nothing happens when no row is selected.
            if (selectedItem == null)
                return;

            // Show part in edit mode
            _manager.ShowPartByDataRow(selectedItem.Row, false);
        }

        /// <summary>
        /// Handles the Click event of the btnDeleteDeploymentFile control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDeleteDeploymentFile_Click(object sender, RoutedEventArgs e)
        {
            // Get selected item
            DataRowView selectedItem = (DataRowView)grdDeploymentFile.SelectedItem;
            if (selectedItem == null)
                return;

            // Deleting through the view marks the row as deleted in the table, so the removal is
            // saved with the next save.
            selectedItem.Delete();
        }
        #endregion

        #region Deployment Permissions
        /// <summary>
        /// Adds the deployment permission.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAddDeploymentPermission_Click(object sender, RoutedEventArgs e)
        {
            // Create new record
            _manager.Data.DeploymentPermission.AddDeploymentPermissionRow(GetCurrentRow(), "Public");
        }

        /// <summary>
        /// Deletes the deployment permission.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDeleteDeploymentPermission_Click(object sender, RoutedEventArgs e)
        {
            // Get current item and delete
            DataRowView view = (DataRowView)((Button)sender).Tag;
            view.Row.Delete();
        }
        #endregion 

        #region Deployment Profiles
        /// <summary>
        /// Adds the deployment profile.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAddDeploymentProfile_Click(object sender, RoutedEventArgs e)
        {
            // Create new record
            _manager.Data.DeploymentProfile.AddDeploymentProfileRow(GetCurrentRow(), 31);
        }

        /// <summary>
        /// Deletes the deployment profile.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDeleteDeploymentProfile_Click(object sender, RoutedEventArgs e)
        {
            // Get current item and delete
            DataRowView view = (DataRowView)((Button)sender).Tag;
            view.Row.Delete();
        }
        #endregion 

        #region Deployment Property
        /// <summary>
        /// Adds the deployment property.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAddDeploymentProperty_Click(object sender, RoutedEventArgs e)
        {
            // The blank property row opens straight into its editor for filling in.
            dsdDeployment3.DeploymentPropertyRow dataRow = _manager.Data.DeploymentProperty.AddDeploymentPropertyRow(GetCurrentRow(), "", "");

            // Show part in edit mode
            _manager.ShowPartByDataRow(dataRow, true);
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the grdDeploymentProperty control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void grdDeploymentProperty_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditDeploymentProperty();
        }

        /// <summary>
        /// Handles the Click event of the btnEditDeploymentProperty control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnEditDeploymentProperty_Click(object sender, RoutedEventArgs e)
        {
            EditDeploymentProperty();
        }

        /// <summary>
        /// Edits the deployment property.
        /// </summary>
        private void EditDeploymentProperty()
        {
            // Get selected item
            DataRowView selectedItem = (DataRowView)lstDeploymentProperty.SelectedItem;
            if (selectedItem == null)
                return;

            // Show part in edit mode
            _manager.ShowPartByDataRow(selectedItem.Row, false);
        }

        /// <summary>
        /// Handles the Click event of the btnDeleteDeploymentProperty control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDeleteDeploymentProperty_Click(object sender, RoutedEventArgs e)
        {
            // Get selected item
            DataRowView selectedItem = (DataRowView)lstDeploymentProperty.SelectedItem;
            if (selectedItem == null)
                return;

            selectedItem.Delete();
        }
        #endregion

        #region Ribbon View
        #region Click Events

        /// <summary>
        /// Handles the Click event of the cmdNew control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdNew_Click(object sender, RoutedEventArgs e)
        {
            new DeploymentManager().Create();
        }

        /// <summary>
        /// Handles the Click event of the cmdSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            _manager.Save(true);
        }

        /// <summary>
        /// Handles the Click event of the cmdDeployFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdDeployFiles_Click(object sender, RoutedEventArgs e)
        {
            _manager.DeployFiles();
        }

        /// <summary>
        /// Handles the Click event of the cmdFileScan control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdFileScan_Click(object sender, RoutedEventArgs e)
        {
            _manager.FileScan();
        }

        /// <summary>
        /// Handles the Click event of the cmdCopyFrom control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdCopyFrom_Click(object sender, RoutedEventArgs e)
        {
            _manager.CopyFrom();
        }

        /// <summary>
        /// Handles the Click event of the cmdFindReplace control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdFindReplace_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Click event of the cmdClearFileInfo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdClearFileInfo_Click(object sender, RoutedEventArgs e)
        {
            _manager.ClearVersions();
        }

        /// <summary>
        /// Handles the Click event of the cmdMissingFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdMissingFiles_Click(object sender, RoutedEventArgs e)
        {
            _manager.MissingFiles();
        }
        #endregion
        /// <summary>
        /// Gets the header content.
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetHeaderContent()
        {
            // Remove our ribbon from the panel
            grd.Children.Remove(ribbonView);

            // Return it
            return ribbonView;
        }
        #endregion

        /// <summary>
        /// Handles the Click event of the btnAddDeploymentScript control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAddDeploymentScript_Click(object sender, RoutedEventArgs e)
        {
            _manager.Data.DeploymentScript.AddDeploymentScriptRow(GetCurrentRow(), "", "", 0, "", "", "", false, false);
        }

        /// <summary>
        /// Handles the Click event of the btnAddDeploymentServerSpec control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAddDeploymentServerSpec_Click(object sender, RoutedEventArgs e)
        {
            // The new row is added to the data set, and the returned reference is not used.
            dsdDeployment3.DeploymentServerSpecRow dataRow = _manager.Data.DeploymentServerSpec.AddDeploymentServerSpecRow(GetCurrentRow(),
                                                                                                                          "",
                                                                                                                          "",
                                                                                                                          "",
                                                                                                                          "",
                                                                                                                          "",
                                                                                                                          "",
                                                                                                                          "",
                                                                                                                          "",
                                                                                                                          "");
        }

        /// <summary>
        /// Handles the Click event of the cmdSelPath control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdSelPath_Click(object sender, RoutedEventArgs e)
        {
            // Open a folder browser dialog and let the user pick a folder when it opens
            System.Windows.Forms.FolderBrowserDialog fdDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Only an OK result writes the chosen folder to the current row.
            if (fdDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                GetCurrentRow().RootPath = fdDialog.SelectedPath;
        }

        /// <summary>
        /// Handles the Click event of the cmdMissingFilesLegacy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void cmdMissingFilesLegacy_Click(object sender, RoutedEventArgs e)
        {
            _manager.MissingFilesLegacy();
        }
    }
}
