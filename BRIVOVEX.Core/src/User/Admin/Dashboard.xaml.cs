/*
 * A WPF user-administration dashboard that shows users in a grid and lets an operator create,
 * open, delete or undelete, unlock and issue temporary passwords. Commands arrive from ribbon
 * buttons, hotkeys, a grid double-click or the portal controller through ExecutePortalCommand, and
 * the worker methods call the IUser service. Role flags are read once at construction, and the
 * lowercased profile value in _readOnlyDashboard is compared with "true" to switch the view to
 * read-only. Selection changes update _numSelRows, which drives which buttons and hotkeys are
 * enabled. PortalViewInitialize must run before PortalViewActivate, because activation uses the
 * stored controller.
 */
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Prop;
using BRIVOVEX.Core.Utility;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace BRIVOVEX.Core.User.Admin
{
    public partial class Dashboard : UserControl, IPortalView, IDashboard
    {
        #region Private Fields

        private IPortalController _portalController = null;
        private System.Windows.FrameworkElement _header = null;
        /// <summary>
        /// Starts at 0, so the constructor disables Open, Delete and Unlock until a selection
        /// arrives. It is updated only in grid_SelectedRowsChanged, and only when the dashboard is
        /// not read-only.
        /// </summary>
        private int _numSelRows = 0;
        private BRIVOVEX.Core.Utility.HotkeyCommands _hotkey = new BRIVOVEX.Core.Utility.HotkeyCommands();
        /// <summary>
        /// Role flags are evaluated once, when the control is created. Read access is granted by
        /// either UserRead or UserWrite, and delete access uses the same role as write access.
        /// </summary>
        private bool _readAccess = Roles.HasAccess(new string[] { "UserRead", "UserWrite" });
        private bool _writeAccess = Roles.HasAccess(new string[] { "UserWrite" });
        private bool _deleteAccess = Roles.HasAccess(new string[] { "UserWrite" });
        /// <summary>
        /// Holds the profile value lowercased, or "" when it is missing, so a profile value of
        /// "True" also matches the "true" comparisons.
        /// </summary>
        private string _readOnlyDashboard = "";
        private static Regex _validEmail = new Regex(@".+\@.+\..+");

        #endregion Private Fields

        #region Public Constructors

        public Dashboard()
        {
            InitializeComponent();

            // Routes the New, Open and Delete hotkeys to the same workers the buttons use. Unlock
            // has no hotkey.
            _hotkey.NewHotkeyCommand = HotkeyNew_Execute;
            _hotkey.OpenHotkeyCommand = HotkeyOpen_Execute;
            _hotkey.DeleteHotkeyCommand = HotkeyDelete_Execute;

            // The chained assignment keeps each button and its hotkey enable flag in step.
            cmdNew.IsEnabled = _hotkey.EnableNewHotkey = _writeAccess;
            cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = _numSelRows > 0 && _readAccess;
            cmdDeleteUndelete.IsEnabled = _hotkey.EnableDeleteHotkey = _numSelRows == 1 && _deleteAccess;
            cmdUnlock.IsEnabled = _numSelRows > 0 && _writeAccess;
            // Reading the read-only flag after the role-based enabling lets CheckProfileAccess
            // override those states.
            _readOnlyDashboard = GetValueFromProfile("UserDashboardReadOnly");
            CheckProfileAccess(_readOnlyDashboard);
            grid.RefreshGrid(false);            
        }

        #endregion Public Constructors

        #region Public Properties

        public BRIVOVEX.Core.Utility.HotkeyCommands HotKeys { get { return _hotkey; } }
        #endregion Public Properties

        #region Private Methods

        private void grid_GridDoubleClick(object sender, EventArgs e)
        {
            // In read-only mode a double-click does nothing. Otherwise OpenUser runs through
            // DispatchLauncher.
            if( _readOnlyDashboard != "true")
                DispatchLauncher.Launch(OpenUser, true);
        }

        private void grid_SelectedRowsChanged(object sender, EventArgs e)
        {
           // When read-only, the selection count stays 0 and the buttons keep the disabled state
           // set by CheckProfileAccess.
           if( _readOnlyDashboard != "true") {
            _numSelRows = grid.GetSelectedRowCount();

            cmdOpen.IsEnabled = _hotkey.EnableOpenHotkey = _numSelRows > 0 && _readAccess;
            // Delete/undelete needs exactly one selected row, so with two rows selected Open and
            // Unlock stay enabled but Delete does not.
            cmdDeleteUndelete.IsEnabled = _hotkey.EnableDeleteHotkey = _numSelRows == 1 && _deleteAccess;
            cmdUnlock.IsEnabled = _numSelRows > 0 && _writeAccess;

            // Tag becomes true when the single selected user is deleted, and false when the column
            // is false or DBNull. With any other selection count the previous Tag is left as it
            // was.
            if (_numSelRows == 1)
                cmdDeleteUndelete.Tag = ( grid.GetSelectedRows()[0]["viewUser_IsDeleted"] != DBNull.Value && Convert.ToBoolean(grid.GetSelectedRows()[0]["viewUser_IsDeleted"]) );

            }

        }

        private void grid_RowLoaded(object sender, Telerik.Windows.Controls.GridView.RowLoadedEventArgs e)
        {
            Telerik.Windows.Controls.GridView.GridViewRow row = e.Row as Telerik.Windows.Controls.GridView.GridViewRow;

            if (row != null)
            {
                // Set the row/cell foreground and background
                bool isEnabled = Convert.ToBoolean(((System.Data.DataRowView)((Telerik.Windows.Controls.RadRowItem)row).Item).Row["viewUser_IsEnabled"]);
                // Background is computed once per row load from the enabled flag and the
                // failed-login count.
                int failedLoginCount = Convert.ToInt32(((System.Data.DataRowView)((Telerik.Windows.Controls.RadRowItem)row).Item).Row["viewUser_FailedLoginCount"]);

                row.Background = UserHelper.UserBackground(isEnabled, failedLoginCount);
                
                // A DBNull IsDeleted counts as not deleted.
                bool isDeleted = ((System.Data.DataRowView)((Telerik.Windows.Controls.RadRowItem)row).Item).Row["viewUser_IsDeleted"] != DBNull.Value && Convert.ToBoolean(((System.Data.DataRowView)((Telerik.Windows.Controls.RadRowItem)row).Item).Row["viewUser_IsDeleted"]);

                row.Foreground = UserHelper.UserForeground(isDeleted);
                
                // Multibind for Bold Font Weight when FailedLoginCount>0
                MultiBinding mb = new MultiBinding();
                // The binding paths resolve against the row's DataRowView, so font weight follows
                // later changes to these two columns, unlike the background and foreground set
                // above.
                mb.Bindings.Add(new Binding("viewUser_IsEnabled"));
                mb.Bindings.Add(new Binding("viewUser_FailedLoginCount"));
                mb.Converter = new Utility.Converters.UserFailedLoginForegroundBold();
                e.Row.SetBinding(FontWeightProperty, mb);

            }
        }

        private void DeleteUndeleteUser()
        {
            // This repeats the button enablement rule because the hotkey and portal paths call
            // this method directly.
            if (!_deleteAccess || _numSelRows != 1) return;

            // A true IsDeleted picks "UnDelete". False or DBNull picks "Delete", and the chosen
            // word fills both dialog texts.
            string operation = (grid.GetSelectedRows()[0]["viewUser_IsDeleted"] != DBNull.Value && Convert.ToBoolean(grid.GetSelectedRows()[0]["viewUser_IsDeleted"])) ? "UnDelete" : "Delete"; ;

            if (Utility.MsgBox.MsgBox.Show("Are you sure you want to " + operation + " this User?", "Confirm " + operation, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    UserData ud = new UserData();
                    IUser svc = WCF.Create<IUser>();
                    UserData ud2;

                    // Only one row can be selected here, so this loads that single user. If more
                    // rows were loaded, the last one would be kept.
                    foreach (System.Data.DataRow row in grid.GetSelectedRows())
                        ud = svc.Load(Utility.Cache.SessionToken, false, Convert.ToInt64(row["viewUser_UserID"]));

                    // A validation entry named "Locked" aborts before saving. Any other validation
                    // entries are ignored at this point.
                    if (ud.dsValidation != null && ud.dsValidation.Validation.Count > 0)
                    {
                        foreach (DataManager.dsdValidation.ValidationRow val in ud.dsValidation.Validation)
                        {
                            if (val.Name == "Locked")
                            {
                                Utility.MsgBox.MsgBox.Show(val.Description + "\r\n\r\nCannot " + operation + " this User as it is locked.", "Cannot " + operation, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                return;
                            }
                        }
                    }

                    // Writes the inverse of the grid's deleted state, so the save toggles the user
                    // between deleted and undeleted.
                    ud.Data.User[0].IsDeleted = !(grid.GetSelectedRows()[0]["viewUser_IsDeleted"] != DBNull.Value && Convert.ToBoolean(grid.GetSelectedRows()[0]["viewUser_IsDeleted"]));

                    ud2 = svc.Save(Utility.Cache.SessionToken, ud, true);
                    // Releases the lock token obtained by the Load call, after the save has been
                    // made.
                    svc.Unlock(Utility.Cache.SessionToken, ud.LockToken);

                    if (ud2.dsValidation != null && ud2.dsValidation.Validation.Count > 0)
                    {
                        // Refreshes only when CheckValidations returns true for the save result.
                        // Otherwise the grid keeps its old rows.
                        if (DataManager.ValidationDialog.CheckValidations(ud2.dsValidation))
                            grid.RefreshGrid(false);
                    }
                    else
                        grid.RefreshGrid(false);

                }
                finally
                {
                    // Runs on every exit, including the early return for a locked user, so the
                    // wait cursor never sticks.
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void UnlockUser()
        {
            if (!_writeAccess || _readOnlyDashboard == "true") return;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                System.Data.DataRow[] rows = grid.GetSelectedRows();

                // Returning inside the try still resets the cursor, and it also skips the success
                // message below.
                if (rows.Length == 0) return;

                IUser svc = WCF.Create<IUser>();
                // Each selected account is unlocked with its own service call.
                foreach (System.Data.DataRow row in rows)
                    svc.UnlockAccount(Cache.SessionToken, Convert.ToInt64(row["viewUser_UserID"]));
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // Shown once after the loop, whatever the number of rows.
            Utility.MsgBox.MsgBox.Show("Account(s) unlocked.");
        }

        private void OpenUser()
        {
            if (!_readAccess || _readOnlyDashboard == "true") return;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                System.Data.DataRow[] rows = grid.GetSelectedRows();

                if (rows.Length == 0) return;

                foreach (System.Data.DataRow row in rows)
                {
                    // Each selected user opens in its own manager. It opens read-only when the
                    // caller lacks write access or the user is deleted.
                    bool readonlyMode = !_writeAccess || (row["viewUser_IsDeleted"] != DBNull.Value && Convert.ToBoolean(row["viewUser_IsDeleted"]));
                    new UserManager().Open(readonlyMode, Convert.ToInt64(row["viewUser_UserID"]));
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        #endregion Private Methods

        #region Events

        private void HotkeyNew_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(CreateUser, true);
        }

        private void HotkeyOpen_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DispatchLauncher.Launch(OpenUser,true);
        }

        private void HotkeyDelete_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DeleteUndeleteUser();
        }

        #endregion Events

        #region IPortalView Members

        private void CreateUser()
        {
            if (!_writeAccess || _readOnlyDashboard == "true") return;

            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                UserManager m = new UserManager();
                // Passes the grid's profile ID to the new user manager.
                m.GridProfileID = grid.ProfileID;
                m.Create();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Unrecognised command names are ignored. The handled names match the set that
        /// SupportsPortalCommand reports.
        /// </summary>
        public void ExecutePortalCommand(string command, params object[] args)
        {
            switch (command)
            {
                case "New":
                    CreateUser();
                    break;

                case "Delete":
                    DeleteUndeleteUser();
                    break;

                case "Open":
                    OpenUser();
                    break;

                case "Unlock":
                    UnlockUser();
                    break;
            }
        }

        public bool SupportsPortalCommand(string command)
        {
            switch (command)
            {
                case "New":
                case "Open":
                case "Delete":
                case "Unlock":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// All four commands are enabled whatever the roles or selection. The worker methods apply
        /// their own guards when called.
        /// </summary>
        public void PortalViewActivate()
        {
            _portalController.EnableCommand("New");
            _portalController.EnableCommand("Delete");
            _portalController.EnableCommand("Open");
            _portalController.EnableCommand("Unlock");
        }

        public void PortalViewDeactivate()
        {
        }

        public void PortalViewInitialize(IPortalController portalController)
        {
            _portalController = portalController;
        }

        private void cmdNew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CreateUser();
        }

        private void cmdOpen_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenUser();
        }

        private void cmdDeleteUndelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DeleteUndeleteUser();
        }

        private void cmdUnlock_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UnlockUser();
        }

        #endregion IPortalView Members

        #region IHeaderContent Members

        /// <summary>
        /// The first call moves ribbonView out of grd and caches it. Later calls return the same
        /// element without removing it again.
        /// </summary>
        public System.Windows.FrameworkElement GetHeaderContent()
        {
            if (_header == null)
            {
                _header = ribbonView;
                grd.Children.Remove(ribbonView);
            }

            return _header;
        }

        public System.Windows.FrameworkElement GetContent()
        {
            // Called for its side effect, so the ribbon is detached before the control itself is
            // handed to the host.
            GetHeaderContent();

            return this;
        }

        public int DisplayOrder { get { return 1; } }

        #endregion IHeaderContent Members

        #region IDashboard Members

        public void BindHotkeys(System.Windows.FrameworkElement parent)
        {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys()
        {
            HotKeys.UnbindCommands();
        }

        #endregion IDashboard Members

        private void cmdTempPassword_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IssueTempPassword();
        }

        private void IssueTempPassword()
        {
            // The only guard here is write access.
            if (!_writeAccess) return;

            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                System.Data.DataRow[] rows = grid.GetSelectedRows();

                // An empty selection returns inside the try, which resets the cursor and skips the
                // confirmation message.
                if (rows.Length == 0) return;

                IUser svc = WCF.Create<IUser>();

                foreach (System.Data.DataRow row in rows)
                {
                    string email = Convert.ToString(row["viewUser_Email"]);

                    // Rows are processed in order, and the first failing email stops the loop.
                    // Earlier rows have already been reset and later rows are left untouched, for
                    // example a failure on row 2 of 3 resets only row 1.
                    if(!_validEmail.IsMatch(email)) {
                        Utility.MsgBox.MsgBox.Show("The user must have a valid email address before a temporary password can be issued.", "Missing Email");
                        return;
                    }

                    svc.ResetPassword(Cache.SessionToken, Convert.ToInt64(row["viewUser_UserID"]));
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // Reached only when every selected row passed the email check.
            Utility.MsgBox.MsgBox.Show("Account(s) issued temporary password(s).");
        }

        protected string GetValueFromProfile(string ProfilePropertyName)
        {
            string getValue = "";

            // A null or empty property becomes "". Any other value is lowercased, so comparisons
            // against "true" ignore case.
            getValue =    PropCache.GetProfileProperty(ProfilePropertyName);
            if (string.IsNullOrEmpty(getValue)) return "";
            return getValue.ToLower();
            
        }

        private void CheckProfileAccess(string readOnlyDashboard)
        {
            // Only the five buttons are disabled. The hotkey enable flags keep the values set from
            // the role checks.
            if (readOnlyDashboard == "true")
            {
                cmdNew.IsEnabled = false;
                cmdOpen.IsEnabled = false;
                cmdDeleteUndelete.IsEnabled = false;
                cmdUnlock.IsEnabled = false;
                cmdTempPassword.IsEnabled = false;
            }
        }
    }
}
