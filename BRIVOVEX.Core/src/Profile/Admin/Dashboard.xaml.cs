/*
 * Hosts the admin list of profiles inside the portal, turning the portal's New, Open, Delete and
 * Unlock commands, ribbon buttons and double-clicks into calls on ProfileManager or the user
 * service for the rows selected in the grid. The portal must call PortalViewInitialize before
 * PortalViewActivate, because activation enables commands through the stored controller.
 * GetContent detaches the ribbon so the portal can place it as a header, separate from the body. A
 * tree mode reads a single stored profile ID instead of the grid selection, and
 * GetProfilesHierarchy builds the nested profile structure such a tree would show.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.MsgBox;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.Profile.Admin {
    /// <summary>
    ///     Interaction logic for Dashboard.xaml
    /// </summary>
    public partial class Dashboard : UserControl, IPortalView, IDashboard {
        /// <summary>
        /// Chooses where OpenProfile takes its target from: the grid selection or the stored tree
        /// profile ID.
        /// </summary>
        private enum View { Grid, Tree }
        private IPortalController _portalController;
        private View _view = View.Grid;
        private FrameworkElement _header = null;
        private HotkeyCommands _hotkey = new HotkeyCommands();
        private long? _treeViewProfileID = null;

        public Dashboard() {
            this.InitializeComponent();

            // Loads the grid as soon as the control is built, so it has rows before the portal
            // first shows it.
            this.grid.RefreshGrid(false);
        }

        public HotkeyCommands HotKeys { get { return _hotkey; } }

        #region [ Commands ]

        /// <summary>
        /// Asks once for the whole selection, then deletes each row by its Profile_ProfileID and
        /// reloads the grid. The finally block resets the wait cursor even if a delete throws
        /// partway through the loop, which leaves the earlier rows deleted.
        /// </summary>
        private void DeleteProfile() {
            var sel = this.grid.GetSelectedRows();
            if (sel.Length == 0) return;

            var rs = MsgBox.Show("Are you sure you wish to delete the selected items?", "Confirm Delete",
                                 MessageBoxButton.YesNo);
            if (rs == MessageBoxResult.No) return;

            try {
                Mouse.OverrideCursor = Cursors.Wait;
                foreach (var r in sel) {
                    new ProfileManager().Delete(r["Profile_ProfileID"]);
                }
                this.grid.RefreshGrid(false);
            } finally {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Unlocks the account of each selected row through one service proxy, using that row's
        /// User_UserID. With nothing selected the early return also skips the confirmation message,
        /// because the message comes after the try block.
        /// </summary>
        private void UnlockProfile() {
            try {
                Mouse.OverrideCursor = Cursors.Wait;
                var sel = this.grid.GetSelectedRows();
                if (sel.Length == 0) return;

                var svc = WCF.Create<User.IUser>();
                foreach (var r in sel) {
                    svc.UnlockAccount(Cache.SessionToken, Convert.ToInt64(r["User_UserID"]));
                }
            } finally {
                Mouse.OverrideCursor = null;
            }

            MsgBox.Show("Account(s) unlocked.");
        }

        /// <summary>
        /// In grid mode this opens one editor for each selected row. In tree mode it opens only the
        /// stored profile and does nothing when no ID is set.
        /// </summary>
        private void OpenProfile() {
            try {
                Mouse.OverrideCursor = Cursors.Wait;

                if (_view == View.Grid) {
                    var sel = this.grid.GetSelectedRows();
                    if (sel.Length == 0) return;

                    foreach (var r in sel) {
                        ProfileManager m = new ProfileManager();
                        m.Open(false, r["Profile_ProfileID"]);
                    }
                } else {
                    if (!_treeViewProfileID.HasValue) return;

                    ProfileManager m = new ProfileManager();
                    m.Open(false, _treeViewProfileID.Value);
                }
            } finally {
                Mouse.OverrideCursor = null;
            }
        }

        private void CreateProfile() {
            ProfileManager m = new ProfileManager();
            m.Create();
        }

        #endregion

        #region [ IPortalView ] ------------------------------

        /// <summary>
        /// Command names not listed here are ignored, so the switch must stay in step with
        /// SupportsPortalCommand.
        /// </summary>
        public void ExecutePortalCommand(string command, params object[] args) {
            switch (command) {
                case "New":
                    CreateProfile();
                    break;
                case "Delete":
                    DeleteProfile();
                    break;
                case "Open":
                    OpenProfile();
                    break;
                case "Unlock":
                    UnlockProfile();
                    break;
            }
        }

        public bool SupportsPortalCommand(string command) {
            switch (command) {
                case "New":
                case "Open":
                case "Delete":
				case "Unlock":
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Relies on PortalViewInitialize having stored the controller; otherwise _portalController
        /// is null here.
        /// </summary>
        public void PortalViewActivate() {
            _portalController.EnableCommand("New");
            _portalController.EnableCommand("Delete");
            _portalController.EnableCommand("Open");
            _portalController.EnableCommand("Unlock");
        }

        public void PortalViewDeactivate() {
        }

        public void PortalViewInitialize(IPortalController portalController) {
            _portalController = portalController;
        }

        /// <summary>
        /// New and Open go through DispatchLauncher, while Delete and Unlock run directly inside
        /// the click handler.
        /// </summary>
        private void cmdNew_Click(object sender, RoutedEventArgs e) {
            DispatchLauncher.Launch(CreateProfile, true);
        }

        private void cmdOpen_Click(object sender, RoutedEventArgs e) {
            DispatchLauncher.Launch(OpenProfile, true);
        }

        private void cmdDelete_Click(object sender, RoutedEventArgs e) {
            DeleteProfile();
        }

        private void cmdUnlock_Click(object sender, RoutedEventArgs e) {
            UnlockProfile();
        }

        /// <summary>
        /// The first call moves ribbonView out of grd and caches it, so later calls return the same
        /// element without removing it again.
        /// </summary>
        public FrameworkElement GetHeaderContent() {
            if (_header == null) {
                _header = this.ribbonView;
                this.grd.Children.Remove(this.ribbonView);
            }

            return _header;
        }

        /// <summary>
        /// Detaches the ribbon before returning the control, so the body is returned without the
        /// header.
        /// </summary>
        public FrameworkElement GetContent() {
            GetHeaderContent();
            return this;
        }

        public int DisplayOrder { get { return 1; } }

        public void BindHotkeys(FrameworkElement parent) {
            HotKeys.BindCommands(parent);
        }

        public void UnbindHotkeys() {
            HotKeys.UnbindCommands();
        }

        #endregion

        #region [ Tree ]

        /// <summary>
        /// Recursively collects the children of parentProfile, with null meaning the roots, which
        /// have ParentProfileID 0. For example, profiles 1 (parent 0) and 2 (parent 1) give a
        /// single node for 1 whose Profiles holds a node for 2. Each level is built in full right
        /// away, not lazily.
        /// </summary>
        public IEnumerable<ProfileHierarchy> GetProfilesHierarchy(
            IEnumerable<Profile> allProfiles,
            Profile parentProfile) {
            long parentProfileId = 0;
            if (parentProfile != null)
                parentProfileId = parentProfile.ProfileID;

            var rows = from p in allProfiles
                       where p.ParentProfileID == parentProfileId
                       select p;

            var items = new Collection<ProfileHierarchy>();
            foreach (var p in rows)
                items.Add(new ProfileHierarchy {
                    Profile = p,
                    Profiles = this.GetProfilesHierarchy(allProfiles, p)
                });

            return items;
        }

        /// <summary>
        /// Each column is cast straight to its exact type, so a DBNull in any column except
        /// ParentProfileID throws InvalidCastException.
        /// </summary>
        private IEnumerable<Profile> ConvertToProfile(DataTable dataTable) {
            var profiles = new List<Profile>();
            foreach (DataRow row in dataTable.Rows) {
                var p = new Profile();

                p.ProfileID = (long)row["ProfileID"];
                // A null parent becomes 0, which puts that profile at the root level in
                // GetProfilesHierarchy.
                p.ParentProfileID =
                    (long?)(row["ParentProfileID"] == DBNull.Value ? 0 : (long)row["ParentProfileID"]);
                p.ProfileTypeID = (short)row["ProfileTypeID"];
                p.Name = (string)row["Name"];
                p.IsDeleted = (bool)row["IsDeleted"];
                p.IsEnabled = (bool)row["IsEnabled"];
                p.CreatedByUserID = (long)row["CreatedByUserID"];
                p.CreatedOn = (DateTime)row["CreatedOn"];
                p.ModifiedOn = (DateTime)row["ModifiedOn"];

                profiles.Add(p);
            }

            return profiles.AsEnumerable();
        }

        private void treeView_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            DispatchLauncher.Launch(this.OpenProfile, true);
        }
        #endregion

        private void grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            this.grid.RefreshCells(sender);
        }

        /// <summary>
        /// Unlike the tree handler, this calls OpenProfile directly and does not go through
        /// DispatchLauncher.
        /// </summary>
        private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            this.OpenProfile();
        }
    }
}
