/*
 * A part for editing one user-profile row from the manager's dataset, along with grids of its
 * roles, properties and role groups. On its first Loaded event it binds its view to the
 * cvsUserProfile view source, subscribes to row changes on the profile table and starts a
 * CancelTracker on the current row. CancelPart either deletes a newly added row or rolls back the
 * tracked edits. ClosePart unsubscribes and releases the tracker, the manager and the table. The
 * host must set Manager before the control loads, because loading reads the table through it.
 * Property rows are created and opened through the manager, and role and role-group grids offer
 * deletion of the selected row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using System.Data;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Utility.Undo;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.User.Admin
{
	public partial class ccUserProfile : UserControl, IPart
	{
        /// <summary>
        /// Set only through the Manager setter's cast, so a manager that is not a UserManager
        /// throws InvalidCastException there.
        /// </summary>
        private UserManager _manager;
        /// <summary>
        /// Holds the state of the current row captured at load time, which CancelPart rolls back
        /// to.
        /// </summary>
        private CancelTracker _cancelTracker;
        private dsdUser.UserProfileDataTable _data;
        private string _title = "User Profiles";
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree; this flag stops the
        /// binding, the subscription and the tracker snapshot from being repeated.
        /// </summary>
        private bool _isLoaded = false;
        public ccUserProfile()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ccUserProfile_Loaded);
        }

        /// <summary>
        /// Must run only after Loaded, because _data is assigned there. Returning true lets the
        /// host go ahead with closing.
        /// </summary>
        public bool ClosePart()
        {
            // A new delegate instance still removes the handler, because delegates with the same
            // target and method compare equal. Without this, the table would keep calling into,
            // and referencing, a closed part.
            _data.RowChanged -= new System.Data.DataRowChangeEventHandler(UserProfile_RowChanged);
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            _data = null;
            return true;
        }

        void ccUserProfile_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;
            // The view source must be set up first, because GetCurrentRow reads its current item.
            DataSetHelper.SetPartView(this, this.FindResource("cvsUserProfile"));
            _data = _manager.Data.UserProfile;
            _data.RowChanged += new System.Data.DataRowChangeEventHandler(UserProfile_RowChanged);
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            // The snapshot is taken of the row as first displayed, so a rollback returns to that
            // state.
            _cancelTracker = new CancelTracker(this.GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        /// <summary>
        /// Raised for every row in the table; only a commit of the row shown here refreshes the
        /// view, so bound fields show the accepted values.
        /// </summary>
        void UserProfile_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            if (e.Action == System.Data.DataRowAction.Commit && e.Row == this.GetCurrentRow())
                DataSetHelper.ResetViewSource(this.FindResource("cvsUserProfile"));
        }

        /// <summary>
        /// Returns the row behind the view source's current item, cast to a profile row.
        /// </summary>
        public dsdUser.UserProfileRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdUser.UserProfileRow>(this.FindResource("cvsUserProfile"));
        }

        #region IPart Members
        public event EventHandler PartTitleChanged;
        /// <summary>
        /// Setting the title raises PartTitleChanged so the host can update its label.
        /// </summary>
        public string PartTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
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
                _manager = (UserManager)value;
            }
        }

        /// <summary>
        /// Set by the host; it decides whether cancelling deletes the row or reverts it.
        /// </summary>
        public bool IsNewRow { get; set; }
        /// <summary>
        /// A new row has no earlier state to restore, so it is deleted; an existing row gets back
        /// the values captured at load.
        /// </summary>
        public void CancelPart()
        {
            if (IsNewRow)
                this.GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion

        private void btnAddUserProfileRole_Click(object sender, RoutedEventArgs e)
        {
        }

        private void grdUserProfileRole_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void btnEditUserProfileRole_Click(object sender, RoutedEventArgs e)
        {
            EditUserProfileRole();
        }
        private void EditUserProfileRole()
        {
            // The grid is cast to the Telerik base type to read its selection; nothing happens
            // when no row is selected.
            DataRowView row = (DataRowView)((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileRole).SelectedItem;
            if (row == null)
                return;
        }

        private void btnDeleteUserProfileRole_Click(object sender, RoutedEventArgs e)
        {
            // Even with several rows selected, only the first selected row is deleted.
            if (((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileRole).SelectedItems.Count > 0)
            {
                DataRowView row = (DataRowView)((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileRole).SelectedItems[0];
                if (row == null)
                    return;

                // DataRowView.Delete marks an existing row as deleted and removes a row that was
                // added but never accepted.
                row.Delete();
            }
        }

        private void btnAddUserProfileProperty_Click(object sender, RoutedEventArgs e)
        {
            // Creates a property row whose parent is the current profile, with empty text values
            // and false. The manager then opens it, and true is passed here where the edit path
            // passes false.
            dsdUser.UserProfilePropertyRow property = _manager.Data.UserProfileProperty.AddUserProfilePropertyRow(GetCurrentRow(), "", "", false);
            _manager.ShowPartByDataRow(property, true);
        }

        private void grdUserProfileProperty_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUserProfileProperty();
        }

        private void btnEditUserProfileProperty_Click(object sender, RoutedEventArgs e)
        {
            EditUserProfileProperty();
        }
        private void EditUserProfileProperty()
        {
            DataRowView row = (DataRowView)((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileProperty).SelectedItem;
            if (row == null)
                return;
            // Hands the selected property's underlying DataRow to the manager with false, the
            // value the add path replaces with true.
            _manager.ShowPartByDataRow(row.Row, false);
        }

        private void btnDeleteUserProfileProperty_Click(object sender, RoutedEventArgs e)
        {
            if (((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileProperty).SelectedItems.Count > 0)
            {
                // Same first-selected-only rule as the role grid.
                DataRowView row = (DataRowView)((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileProperty).SelectedItems[0];
                if (row == null)
                    return;

                row.Delete();
            }
        }

        private void btnAddUserProfileRoleGroup_Click(object sender, RoutedEventArgs e)
        {
        }

        private void grdUserProfileRoleGroup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void btnEditUserProfileRoleGroup_Click(object sender, RoutedEventArgs e)
        {
            EditUserProfileRoleGroup();
        }
        private void EditUserProfileRoleGroup()
        {
            DataRowView row = (DataRowView)((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileRoleGroup).SelectedItem;
            if (row == null)
                return;
        }

        private void btnDeleteUserProfileRoleGroup_Click(object sender, RoutedEventArgs e)
        {
            if (((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileRoleGroup).SelectedItems.Count > 0)
            {
                // Same first-selected-only deletion as the other two grids.
                DataRowView row = (DataRowView)((Telerik.Windows.Controls.GridView.GridViewDataControl)lstUserProfileRoleGroup).SelectedItems[0];
                if (row == null)
                    return;

                row.Delete();
            }
        }
    }
}
