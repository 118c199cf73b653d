using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;

namespace BRIVOVEX.Core.User.Admin
{
    /// <summary>
    /// The user editor UserManager shows: the account's names, email, phone and flags, its profiles
    /// (each opened in ccUserProfile) and the admin's password change.
    /// </summary>
    public partial class ppUser : UserControl, IPart
    {
        private string _title = "User";
        private UserManager _manager;
        private bool _isLoaded = false;
        private HotkeyCommands _hotkey = new HotkeyCommands();
        private CancelTracker _cancelTracker;
        private CollectionViewSource _cvsUser;

        public ppUser()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _hotkey.SaveHotkeyCommand = new ExecutedRoutedEventHandler(HotkeySave_Execute);
            _cvsUser = (CollectionViewSource)this.FindResource("cvsUser");
            _hotkey.BindCommands(new FrameworkElement[] { this });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            DataSetHelper.SetPartView(this, _cvsUser);

            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = new CancelTracker(GetCurrentRow());
            _cancelTracker.StartTracking();
        }

        public dsdUser.UserRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdUser.UserRow>(_cvsUser);
        }

        #region IPart Members
        public event EventHandler PartTitleChanged;
        public string PartTitle
        {
            get { return _title; }
            set
            {
                _title = value;
                if (PartTitleChanged != null)
                    PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            get { return _manager; }
            set { _manager = (UserManager)value; }
        }

        public bool IsNewRow { get; set; }

        public bool ClosePart()
        {
            if (_cancelTracker != null)
                _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            return true;
        }

        /// <summary>
        /// A new user is deleted; an existing one is rolled back to the state recorded in Loaded.
        /// </summary>
        public void CancelPart()
        {
            if (IsNewRow)
                GetCurrentRow().Delete();
            else
                _cancelTracker.Rollback();
        }
        #endregion

        private void HotkeySave_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SaveItem();
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            SaveItem();
        }

        /// <summary>
        /// The pending text of the focused box goes into the row before the save.
        /// </summary>
        private void SaveItem()
        {
            CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);
            _manager.Save(false);
            CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
        }

        /// <summary>
        /// The admin sets the user's password under the rules of the user's profile (profile 0 while
        /// the user has none). An existing user's password is changed on the server at once; a new
        /// user's travels with the user when it is saved.
        /// </summary>
        private void cmdPassword_Click(object sender, RoutedEventArgs e)
        {
            dsdUser.UserRow row = GetCurrentRow();
            bool isNewUser = row.RowState == DataRowState.Added;

            ChangePassword window = new ChangePassword(isNewUser);
            window.SetChangeRequestFrom = Cache.ChangeRequestFrom.Admin;
            window.Username = row.Username;
            window.SetFullName = row.Name ?? "";
            long profileID;
            long.TryParse(row.ProfileID, out profileID);
            window.SetProfileID = profileID;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            if (window.ShowDialog() == true && isNewUser)
                row.Password = Security.HashPassword(window.GetNewPassword);
        }

        private void btnAddUserProfile_Click(object sender, RoutedEventArgs e)
        {
            dsdUser.UserProfileRow profile = _manager.Data.UserProfile.AddUserProfileRow(GetCurrentRow(), "");
            _manager.ShowPartByDataRow(profile, true);
        }

        private void btnEditUserProfile_Click(object sender, RoutedEventArgs e)
        {
            EditUserProfile();
        }

        private void lstUserProfile_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditUserProfile();
        }

        private void EditUserProfile()
        {
            DataRowView row = (DataRowView)lstUserProfile.SelectedItem;
            if (row == null)
                return;
            _manager.ShowPartByDataRow(row.Row, false);
        }
    }
}
