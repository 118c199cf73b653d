/*
 * Shows, for one permission key, the system roles and the profiles that hold it, in two grids fed
 * through CollectionViewSource resources. The constructor stores the key and looks up both view
 * sources. On the first Loaded event, Window_Loaded fetches both data sets with the session token.
 * Each remove handler asks for confirmation, deletes the permission for one selected row at a
 * time, and refetches and rebinds only its own list when at least one delete succeeded.
 * Double-clicks and the edit buttons open the selected role or profile in its own manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

using BRIVOVEX.Core.Utility;
using System.Data;
using MsgBox = BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.Permission
{
    /// <summary>
    /// Interaction logic for ListSystemRoles.xaml
    /// </summary>
    public partial class ListSystemRoles : Window
    {
        #region Class members
        /// <summary>
        /// Replaced on every fetch; its SystemRole table is what the grid shows through
        /// _cvsSystemRole.
        /// </summary>
        private SystemRole.dsdSystemRole _sysRoles = null;
        private Profile.dsdProfilesByPermission _permProfiles = null;
        /// <summary>
        /// Field initializers run before the constructor body, so both service clients exist even
        /// in design mode, where the body returns early.
        /// </summary>
        private SystemRole.ISystemRole _sysAPI = WCF.Create<SystemRole.ISystemRole>();
        private Profile.IProfile _profileAPI = WCF.Create<Profile.IProfile>();
        private string _permissionKey;

        /// <summary>
        /// Makes Window_Loaded fetch data only on the first Loaded event.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Taken from the window's XAML resources in the constructor; each refetch rebinds through
        /// these, not through the grids.
        /// </summary>
        CollectionViewSource _cvsSystemRole;
        CollectionViewSource _cvsProfile;

        #endregion

        #region Constructors
        public ListSystemRoles( string permissionKey)
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this)) return; //skip below if we're in designer, to avoid null refs

            _permissionKey = permissionKey;

            // FindResource throws if the key is missing, so these resource names must match the
            // XAML.
            _cvsSystemRole = (CollectionViewSource)this.FindResource("cvsSystemRole");
            _cvsProfile = (CollectionViewSource)this.FindResource("cvsProfile");
        } 
        #endregion Constructors

        #region Event handlers

        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            if (_isLoaded) return;
            _isLoaded = true;


            // Roles and profiles are fetched one after the other with the same session token and
            // permission key.
            _sysRoles = _sysAPI.LoadSystemRolesWithPermission(Cache.SessionToken, _permissionKey);
            DataSetHelper.SetDataSource(this._cvsSystemRole, _sysRoles.SystemRole);

            _permProfiles = _profileAPI.GetProfilesByPermission(Cache.SessionToken, _permissionKey);
            DataSetHelper.SetDataSource(this._cvsProfile, _permProfiles.Profile);
        }

        #region SystemRole stuff
        /// <summary>
        /// Edits whatever row is selected, which is not necessarily the row under the pointer.
        /// </summary>
        private void grdSystemRole_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            EditSystemRole();
        }

        private void cmdEditSystemRole_Click( object sender, MouseButtonEventArgs e )
        {
            // Walks up from the clicked element to its GridViewRow, so a click outside a data row
            // does nothing.
            GridViewRow grid = UIHelper.TryFindParent<GridViewRow>(sender as DependencyObject);

            if ((grid != null) && (grid.Item is System.Data.DataRowView))
            {
                // Acts on the grid's SelectedItem, not on grid.Item.
                EditSystemRole();
            }
        }

        private void cmdRemovePermission_Click( object sender, RoutedEventArgs e )
        {
            if (grdSystemRole.SelectedItems.Count <= 0)
                return;

            // Why use ToList? grdSystemRole.SelectedItems (the way I use it) is constantly changing during the foreach loop
            List<string> roleNames = grdSystemRole.SelectedItems
                .Where(v => v is System.Data.DataRowView)
                .Select(r => ((SystemRole.dsdSystemRole.SystemRoleRow)((System.Data.DataRowView)r).Row).Name)
                .ToList();

            // Reached when the selection holds no DataRowView items.
            if (roleNames.Count == 0)
                return;

            // With roles A and B this gives "System Roles" and a list of "\n\t • A\n\t • B", so
            // each name sits on its own indented bullet line.
            string listRoleString = "System Role" + (roleNames.Count > 1 ? "s" : "");
            string sep = "\n\t • ";
            string roleMsgList = sep + String.Join(sep, roleNames);

            string confirmMsg = String.Format("Are you sure you want to remove Permission: {0} from the following {1}?{2}", _permissionKey, listRoleString, roleMsgList);

            if (MsgBox.MsgBox.Show(this, confirmMsg, String.Format("Remove Permission from {0}?", listRoleString),
                MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                bool anyDeleted = false;
                SystemRole.dsdSystemRole.SystemRoleRow r;
                SystemRole.SystemRolePayload rslt;

                //  delete
                foreach (DataRowView dataRowView in grdSystemRole.SelectedItems)
                {
                    // The foreach casts every selected item to DataRowView, so this check only
                    // skips null entries.
                    if (dataRowView == null)
                        continue;

                    r = (SystemRole.dsdSystemRole.SystemRoleRow)(dataRowView.Row);
                    // One service call per selected role. A failure for one role does not stop the
                    // loop.
                    rslt = _sysAPI.DeleteSystemRolePermission(Cache.SessionToken, r.SystemRoleKey, this._permissionKey);

                    // A validation row means this role still has the permission. Only the first
                    // validation's description and name are shown.
                    if (rslt.ValidationDataSet != null && rslt.ValidationDataSet.Validation.Count > 0)
                        MsgBox.MsgBox.Show(this, string.Format("{0}\n\nPermission: {1} has not been removed from System Role: {2}", rslt.ValidationDataSet.Validation[0].Description,
                            this._permissionKey, r.SystemRoleKey), rslt.ValidationDataSet.Validation[0].Name, MessageBoxButton.OK, MessageBoxImage.Error);
                    else
                        anyDeleted = true;
                }

                // reload Permission List, if anything was deleted
                if (anyDeleted)
                {
                    // The new data set replaces the old one, which drops any rows deleted on the
                    // server.
                    this._sysRoles = _sysAPI.LoadSystemRolesWithPermission(Cache.SessionToken, _permissionKey);
                    DataSetHelper.SetDataSource(this._cvsSystemRole, _sysRoles.SystemRole);
                }
            }
        }

        #endregion SystemRole stuff

        #region Profile stuff
        private void grdProfile_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            EditProfile();
        }

        private void cmdEditProfile_Click( object sender, MouseButtonEventArgs e )
        {
            // Same row check as cmdEditSystemRole_Click; the edit again uses SelectedItem.
            GridViewRow grid = UIHelper.TryFindParent<GridViewRow>(sender as DependencyObject);

            if ((grid != null) && (grid.Item is System.Data.DataRowView))
            {
                EditProfile();
            }
        }

        private void cmdRemoveProfilePermission_Click( object sender, RoutedEventArgs e )
        {
            // bail if we don't have any selected
            if (grdProfile.SelectedItems.Count <= 0)
                return;

            // Cook up our 'remove profile permission' message
            // Why use ToList here? because grdProfile.SelectedItems (the way I use it) is constantly changing during the following 'foreach', causing stu to break and stuff

            List<string> profileNames = grdProfile.SelectedItems
                .Where(v => v is System.Data.DataRowView)
                .Select(r => ((Profile.dsdProfilesByPermission.ProfileRow)((System.Data.DataRowView)r).Row).Name)
                .ToList();

            // Reached when no selected item is a DataRowView.
            if (profileNames.Count == 0)
                return;

            string sep = "\n\t • ";
            string profileMsgList = sep + String.Join(sep, profileNames);

            // One profile gives "Profile"; two or more give "Profiles".
            string listProfileString = "Profile" + (profileNames.Count > 1 ? "s" : "");
            string confirmMsg = "Are you sure you want to remove the Permission " + _permissionKey + " from the following " + listProfileString + "?" + profileMsgList;

            // Unlike the role dialog, this one has Yes/No buttons and no owner window.
            if (MsgBox.MsgBox.Show(confirmMsg, "Confirm Permission Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                bool anyDeleted = false;
                Profile.dsdProfilesByPermission.ProfileRow prof;
                Profile.dsdProfilesByPermission.ProfilePermissionRow profPerm;

                // Delete the selected record or records
                foreach (DataRowView dataRowView in grdProfile.SelectedItems)
                {
                    if (dataRowView == null)
                        continue;

                    prof = (Profile.dsdProfilesByPermission.ProfileRow)(dataRowView.Row);
                    // The profile row's parent through the FK_ProfilePermission_Profile relation
                    // is its link to this permission, and that link's ProfilePermissionID is what
                    // gets deleted.
                    profPerm = (Profile.dsdProfilesByPermission.ProfilePermissionRow)(prof.GetParentRow("FK_ProfilePermission_Profile"));

                    // Returns a validation data set instead of a payload; a null result counts as
                    // success.
                    DataManager.dsdValidation dsv = _profileAPI.DeleteProfilePermission(Cache.SessionToken, profPerm.ProfilePermissionID);

                    // A returned validation row means the permission was not removed.
                    if (dsv != null && dsv.Validation.Count > 0)
                        MsgBox.MsgBox.Show(this, dsv.Validation[0].Description + "\n\nPermission " + this._permissionKey + " has NOT been removed from Profile: " + prof.Name,
                            dsv.Validation[0].Name, MessageBoxButton.OK, MessageBoxImage.Error);
                    else
                        anyDeleted = true;
                }

                // reload Permission List, if anything was deleted
                if (anyDeleted)
                {
                    // Refetched only when at least one delete succeeded, so a run where every
                    // delete fails leaves the grid unchanged.
                    _permProfiles = _profileAPI.GetProfilesByPermission(Cache.SessionToken, _permissionKey);
                    DataSetHelper.SetDataSource(this._cvsProfile, _permProfiles.Profile);
                }
            }
        }

        #endregion Profile stuff

        #endregion Event handlers

        #region Private methods
        private void EditSystemRole()
        {
            // A null SelectedItem leaves rowView null and nothing opens.
            DataRowView rowView = (DataRowView)this.grdSystemRole.SelectedItem;
            if (rowView != null)
            {
                // Each edit makes a new SystemRoleManager and passes false along with the row's
                // SystemRoleKey.
                new SystemRole.SystemRoleManager().Open(false, ((SystemRole.dsdSystemRole.SystemRoleRow)rowView.Row).SystemRoleKey);
            }
        }

        private void EditProfile()
        {
            DataRowView rowView = (DataRowView)this.grdProfile.SelectedItem;

            if (rowView != null)
            {
                // ProfileManager.Open brings up an existing viewer for this ProfileID instead of
                // loading it again.
                new BRIVOVEX.Core.Profile.Admin.ProfileManager().Open(false, ((Profile.dsdProfilesByPermission.ProfileRow)rowView.Row).ProfileID);
            }
        }
        #endregion Private methods
    }
}
