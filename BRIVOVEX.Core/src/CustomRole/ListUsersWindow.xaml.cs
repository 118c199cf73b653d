/*
 * Shows the users who hold one custom role in a grid, and lets the operator open a user for
 * editing or remove the role from the selected users. The constructor stores the role ID and name
 * and looks up the "cvsUser" view source. Window_Loaded fetches the users through the service once
 * and binds their table to that source. Edit actions turn the selected grid row into a user ID and
 * open the user manager. Removal asks for confirmation with a bulleted list of usernames, calls
 * the service for each user, and reloads the grid when at least one removal succeeds.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BRIVOVEX.Core.User.Admin;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;

namespace BRIVOVEX.Core.CustomRole
{
  public partial class ListUsersWindow : Window
  {
    private User.IUser _userAPI = BRIVOVEX.Core.Utility.WCF.Create<User.IUser>();
    long _customRoleID;
    string _name;
    private User.dsdUser _userPermissions = null;
    bool _isLoaded;
    CollectionViewSource _cvsUser;

    public ListUsersWindow(long customRoleID, string name)
    {
      InitializeComponent();

      // In the designer the constructor stops after InitializeComponent, so the role fields and
      // the view source stay unset.
      if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
        return;
      _customRoleID = customRoleID;
      _name = name;
      _cvsUser = (CollectionViewSource)FindResource("cvsUser");
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Loaded can fire more than once for a window, so the flag stops the users from being
      // fetched and rebound again.
      if (_isLoaded)
        return;
      _isLoaded = true;

      User.IUser userAPI = BRIVOVEX.Core.Utility.WCF.Create<User.IUser>();

      _userPermissions = _userAPI.LoadUsersWithCustomRole(Cache.SessionToken, _customRoleID);
      DataSetHelper.SetDataSource(_cvsUser, _userPermissions.User);
    }

    private void grdUser_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      EditUser();
    }

    private void cmdEditUser_Click(object sender, MouseButtonEventArgs e)
    {
      var item = UIHelper.TryFindParent<Telerik.Windows.Controls.GridView.GridViewRow>(sender as DependencyObject);
      // The clicked row is selected first, so EditUser opens that row.
      if (item != null && item.Item is System.Data.DataRowView)
      {
        grdUser.SelectedItem = item.Item;
        EditUser();
      }
    }

    private void EditUser()
    {
      System.Data.DataRowView row = (System.Data.DataRowView)grdUser.SelectedItem;
      if (row != null)
        new UserManager().Open(false, ((User.dsdUser.UserRow)row.Row).UserID);
    }

    private void cmdDeleteCustRoleFromUsers_Click(object sender, RoutedEventArgs e)
    {
      if (grdUser.SelectedItems.Count <= 0)
        return;

      // Selected items that are not data rows are dropped here, and if none remain, no dialog is
      // shown.
      var rows = grdUser.SelectedItems.Where(v => v is System.Data.DataRowView).Select(r => ((User.dsdUser.UserRow)((System.Data.DataRowView)r).Row).Username).ToList();

      if (rows.Count == 0)
        return;

      string str1 = "User" + (rows.Count > 1 ? "s" : "");
      string str2 = "\n\t • ";
      // Each username gets a newline, tab and bullet in front of it, so ["ann","bob"] gives "\n\t
      // • ann\n\t • bob".
      string str3 = str2 + string.Join(str2, rows);

      if (MsgBox.Show(this, string.Format("Are you sure you want to remove Custom Role: {0} from the following {1}?{2}", _name, str1, str3), string.Format("Remove Custom Role from {0}?", str1),
                 MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
      {
        bool flag = false;
        foreach (System.Data.DataRowView item in grdUser.SelectedItems.OfType<System.Data.DataRowView>())
        {
          if (item == null)
            continue;
          User.dsdUser.UserRow row = (User.dsdUser.UserRow)item.Row;
          User.UserData userData = _userAPI.DeleteUserCustomRole(Cache.SessionToken, row.UserID, _customRoleID);
          // A non-empty validation set means the service refused this user. Only the first entry's
          // name and description are shown, and the loop goes on to the next user.
          if (userData.dsValidation != null && userData.dsValidation.Validation.Count > 0)
            MsgBox.Show(this, string.Format("{0}\n\nCustom Role: {1} has not been removed from User: {2} ({3})",
                                              userData.dsValidation.Validation[0].Description, _name, row.Username, row.Name),
                ( userData.dsValidation.Validation[0].Name),MessageBoxButton.OK, MessageBoxImage.Hand);
          else
            flag = true;
        }
        // The grid is reloaded only if at least one removal succeeded. If every removal failed,
        // the list stays as it was.
        if (!flag)
          return;
        _userPermissions = _userAPI.LoadUsersWithCustomRole(Cache.SessionToken, _customRoleID);
        DataSetHelper.SetDataSource(_cvsUser, _userPermissions.User);
      }
    }
  }
}
