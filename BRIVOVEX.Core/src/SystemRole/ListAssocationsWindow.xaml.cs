/*
 * Shows the custom roles and users that hold one system role, whose key is passed to the
 * constructor, and lets the user open either kind in its editor or remove the system role from
 * selected rows. Each grid is fed through a CollectionViewSource resource that the constructor
 * looks up and that is filled on the first Loaded event by calls to service proxies. The custom
 * role and user halves mirror each other. Double-clicking or clicking an edit icon opens the
 * selected row in its manager. A remove command asks for confirmation with a list of names, calls
 * the delete operation for each row, shows the first validation message for any row that fails,
 * and reloads that grid if at least one row succeeded.
 */
using BRIVOVEX.Core.CustomRole;
using BRIVOVEX.Core.User;
using BRIVOVEX.Core.User.Admin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.SystemRole
{
    /// <summary>
    /// Interaction logic for ListAssocationsWindow.xaml
    /// </summary>
    public partial class ListAssocationsWindow : Window
    {
        #region variables
        /// <summary>
        /// This key filters both load calls and every delete call, and it appears in the
        /// confirmation and failure messages.
        /// </summary>
        private string _systemRoleKey;
        private dsdCustomRole _customRoles = null;
        private dsdUser _userPermissions = null;
        /// <summary>
        /// Loaded can fire more than once for a WPF window, so this flag keeps the two service
        /// loads to the first time.
        /// </summary>
        private bool _isLoaded = false;

        private CollectionViewSource _cvsCustomRole;
        private CollectionViewSource _cvsUser;

        private ICustomRole _custAPI = WCF.Create<ICustomRole>();
        private IUser _userAPI = WCF.Create<IUser>();
        #endregion

        #region constructor
        public ListAssocationsWindow(string systemRoleKey)
        {
            InitializeComponent();

            // In the designer the constructor stops here, so the key and view sources stay unset.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _systemRoleKey = systemRoleKey;
            // FindResource throws if the key is not found, and the casts require both XAML
            // resources to be CollectionViewSource instances.
            _cvsCustomRole = (CollectionViewSource)this.FindResource("cvsCustomRole");
            _cvsUser = (CollectionViewSource)this.FindResource("cvsUser");
           
        }
        #endregion

        #region events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            // Both loads run in sequence on the UI thread with the cached session token. The
            // custom role grid is bound before the user load starts.
            _customRoles = _custAPI.LoadCustomRolesWithSystemRole(Cache.SessionToken, _systemRoleKey);
            DataSetHelper.SetDataSource(_cvsCustomRole, _customRoles.CustomRole);

            _userPermissions = _userAPI.LoadUsersWithSystemRole(Cache.SessionToken, _systemRoleKey);
            DataSetHelper.SetDataSource(_cvsUser, _userPermissions.User);
        }

        private void grdCustomRole_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditCustomRole();
        }

        private void cmdEditCustomRole_Click(object sender, MouseButtonEventArgs e)
        {
            // The icon acts only when it sits inside a grid row bound to a DataRowView. That row is
            // selected first, so the editor opens it.
            var row = UIHelper.TryFindParent<GridViewRow>(sender as DependencyObject);
            if (null != row && row.Item is DataRowView)
            {
                grdCustomRole.SelectedItem = row.Item;
                EditCustomRole();
            }
        }
        
        private void EditCustomRole()
        {
            // This works from the current selection, so a double-click anywhere on the grid opens
            // the selected row. With nothing selected, the cast yields null and nothing opens.
            var row = (DataRowView)grdCustomRole.SelectedItem;
            if(row != null)
                new CustomRoleManager().Open(false, ((dsdCustomRole.CustomRoleRow)row.Row).CustomRoleID);
        }



        private void cmdDeleteSysRoleFromCustRoles_Click(object sender, RoutedEventArgs e)
        {
            if (grdCustomRole.SelectedItems.Count <= 0)
                return;

             // Only DataRowView items give names. If none remain, the method returns before any
             // prompt is shown.
             var customRoleNames =
                 grdCustomRole.SelectedItems
                 .Where(v => v is DataRowView)
                 .Select(r => ((dsdCustomRole.CustomRoleRow)((DataRowView)r).Row).Name)
                 .ToList();

            if (customRoleNames.Count == 0)
                return;

            // For example, two selected roles A and B give the word "Custom Roles" and the text
            // "\n\t • A\n\t • B", which is appended after the question mark.
            var cSingularPlural = "Custom Role" + (customRoleNames.Count > 1 ? "s" : "");
            var newLine = "\n\t • ";
            var selectedNames = newLine + string.Join(newLine, customRoleNames);

            if (MsgBox.Show(
                this, 
                string.Format("Are you sure you want to remove System Role: {0} from the following {1}?{2}", _systemRoleKey, cSingularPlural, selectedNames),
                string.Format("Remove System Role from {0}?", cSingularPlural), 
                MessageBoxButton.OKCancel, 
                MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // This becomes true once any single delete succeeds. A failed row does not stop
                // the loop; each failure shows its own message box before the next row is tried.
                bool saved = false;
                foreach (var selectedItem in grdCustomRole.SelectedItems.OfType<DataRowView>())
                {
                    if (selectedItem == null)
                        continue;

                    var customRole = (dsdCustomRole.CustomRoleRow)((DataRowView)selectedItem).Row;
                    var response = _custAPI.DeleteCustomRoleSystemRole(Cache.SessionToken, customRole.CustomRoleID, _systemRoleKey);
                    // Only the first validation entry is shown, with its name as the caption and
                    // its description above the explanation.
                    if (response.ValidationDataSet != null && response.ValidationDataSet.Validation.Count > 0)
                        MsgBox.Show(
                            this, 
                            string.Format("{0}\n\nSystem Role: {1} has not been removed from Custom Role: {2}", response.ValidationDataSet.Validation[0].Description, _systemRoleKey, customRole.Name), 
                            response.ValidationDataSet.Validation[0].Name, 
                            MessageBoxButton.OK, 
                            MessageBoxImage.Hand);
                    else
                        saved = true;
                }

                if (saved)
                {
                    // The grid is refreshed by reloading from the service rather than by removing
                    // rows locally, so rows that failed stay listed. If every row failed, no
                    // reload happens.
                    _customRoles = _custAPI.LoadCustomRolesWithSystemRole(Cache.SessionToken, _systemRoleKey);
                    DataSetHelper.SetDataSource(_cvsCustomRole, _customRoles.CustomRole);
                }
            }
        }


        private void grdUser_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUser();
        }

        private void cmdEditUser_Click(object sender, MouseButtonEventArgs e)
        {
            // This is the same row lookup as the custom role edit icon: the clicked row is
            // selected first so EditUser opens it.
            var row = UIHelper.TryFindParent<GridViewRow>(sender as DependencyObject);
            if (null != row && row.Item is DataRowView)
            {
                grdUser.SelectedItem = row.Item;
                EditUser();
            }
        }

        private void EditUser()
        {
            var row = (DataRowView)grdUser.SelectedItem;
            if (row != null)
                new UserManager().Open(false, ((dsdUser.UserRow)row.Row).UserID);
        }



        private void cmdDeleteSysRoleFromUsers_Click(object sender, RoutedEventArgs e)
        {
            if (grdUser.SelectedItems.Count <= 0)
                return;

            // Usernames are collected only from DataRowView items and are used just for the
            // confirmation list.
            var usernames =
                 grdUser.SelectedItems
                 .Where(v => v is DataRowView)
                 .Select(r => ((dsdUser.UserRow)((DataRowView)r).Row).Username)
                 .ToList();

            if (usernames.Count == 0)
                return;

            var cSingularPlural = "User" + (usernames.Count > 1 ? "s" : "");
            var newLine = "\n\t • ";
            var selectedNames = newLine + string.Join(newLine, usernames);

            if (MsgBox.Show(
                this,
                string.Format("Are you sure you want to remove System Role: {0} from the following {1}?{2}", _systemRoleKey, cSingularPlural, selectedNames),
                string.Format("Remove System Role from {0}?", cSingularPlural),
                MessageBoxButton.OKCancel,
                MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                bool saved = false;
                foreach (var selectedItem in grdUser.SelectedItems.OfType<DataRowView>())
                {
                    if (selectedItem == null)
                        continue;

                    var user = (dsdUser.UserRow)((DataRowView)selectedItem).Row;
                    var response = _userAPI.DeleteUserSystemRole(Cache.SessionToken, user.UserID, _systemRoleKey);
                    // The user service reports failures in dsValidation rather than
                    // ValidationDataSet. The message names both the username and the user's name.
                    if (response.dsValidation != null && response.dsValidation.Validation.Count > 0)
                        MsgBox.Show(
                            this, 
                            string.Format("{0}\n\nSystem Role: {1} has not been removed from User: {2} ({3})", response.dsValidation.Validation[0].Description, _systemRoleKey, user.Username, user.Name), 
                            response.dsValidation.Validation[0].Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                    else
                        saved = true;
                }

                if (saved)
                {
                    // This reload runs only if at least one user lost the role, and it leaves any
                    // failed users in the grid.
                    _userPermissions = _userAPI.LoadUsersWithSystemRole(Cache.SessionToken, _systemRoleKey);
                    DataSetHelper.SetDataSource(_cvsUser, _userPermissions.User);
                }
            }
        }
        #endregion
}
}
