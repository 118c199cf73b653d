/*
 * A modal dialog for choosing a profile from the searchable grid named picker. When the picker
 * loads it runs ShowAll; the search button or Enter in the name box runs DoSearch. Both rebuild
 * the query against the Profile table and add IsDeleted/IsEnabled filters unless
 * ShowDeletedAndDisabledProfiles is set. OK, Enter in the grid and double-clicks in the grid or
 * tree all go through ItemSelected, which stores the first selected row's ID and name and closes
 * with DialogResult true; Cancel closes with false. Callers set properties before ShowDialog and
 * read ProfileID after a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.AdhocReport.Picker;

namespace BRIVOVEX.Core.Profile
{
    public partial class ProfilePickerDialog : Window
    {
        private enum View { Grid, Tree };
        public long? ProfileID { get; set; }
        public string ProfileName { get; set; }
        /// <summary>
        /// Read every time ShowAll or DoSearch runs, so it must be set before the picker loads to
        /// affect the first list.
        /// </summary>
        public bool ShowDeletedAndDisabledProfiles { get; set; }

        public ProfilePickerDialog()
        {
            InitializeComponent();
            // With a viewer found, the dialog is owned by its main window, centred on it and kept
            // off the taskbar; otherwise it centres on screen. A caller that sets
            // WindowStartupLocation after construction, as ChangeProfileLink does, overrides this
            // choice.
            var parentWindow = UIHelper.TryFindViewer(this);
            if (parentWindow != null)
            {
                Owner = parentWindow.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ShowInTaskbar = false;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        public bool AllowMultiSelect
        {
            get { return picker.AllowMultiSelect; }
            set { picker.AllowMultiSelect = value; }
        }

        public PickerCacheModeType PickerCacheMode
        {
            get { return picker.PickerCacheMode; }
            set { picker.PickerCacheMode = value; }
        }

        #region Events

        private void cmdSearch_Click(object sender, RoutedEventArgs e)
        {
            DoSearch();
        }

        private void cmdShowAll_Click(object sender, RoutedEventArgs e)
        {
            ShowAll();
        }

        private void ShowAll()
        {
            try
            {
                // The wait cursor is cleared in finally, so it is restored even if the refresh
                // throws.
                Mouse.OverrideCursor = Cursors.Wait;
                txtProfileName.Text = "";
                picker.PickerSearchString = "";
                // Cleared first so keys from an earlier query do not remain. Here the filters take
                // @C1/@C2 because there is no Name column; in DoSearch, Name takes @C1 and the
                // filters shift to @C2/@C3.
                picker.PickerQueryColumns.Clear();
                if (!ShowDeletedAndDisabledProfiles)
                {
                    picker.PickerQueryColumns.Add("@C1", "IsDeleted=0");
                    picker.PickerQueryColumns.Add("@C2", "IsEnabled=1");
                }
                picker.PickerQueryTable = "Profile";
                picker.RefreshPicklist();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }


        private void picker_Loaded(object sender, RoutedEventArgs e)
        {
            ShowAll();
        }

        private void DoSearch()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                picker.PickerSearchString = txtProfileName.Text;
                picker.PickerQueryColumns.Clear();
                picker.PickerQueryColumns.Add("@C1", "Name");
                if (!ShowDeletedAndDisabledProfiles)
                {
                    picker.PickerQueryColumns.Add("@C2", "IsDeleted=0");
                    picker.PickerQueryColumns.Add("@C3", "IsEnabled=1");
                }
                picker.PickerQueryTable = "Profile";
                picker.RefreshPicklist();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            ItemSelected();
        }

        private void picker_PickerDoubleClick(object sender, EventArgs e)
        {
            ItemSelected();
        }

        #endregion

        public DataRow[] GetSelectedRows()
        {
            return picker.GetSelectedRows();
        }

        private void txtProfileName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down:
                    e.Handled = true;
                    picker.SetGridFocus();
                    // Handled so the text box ignores the key; focus moves into the grid and its
                    // first row is selected.
                    picker.SetSelectedItemByIndex(0);
                    break;
                case Key.Enter:
                    e.Handled = true;
                    DoSearch();
                    break;
            }
        }

        private void picker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                // Enter in the grid confirms just like OK; null sender and args are passed because
                // cmdOk_Click does not read them.
                cmdOk_Click(null, null);
            }
        }

        private void treeView_ItemDoubleClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ItemSelected();
        }

        /// <summary>
        /// With nothing selected it shows a message and leaves the dialog open; with several rows
        /// selected only the first is used. The Profile_ prefix on the column names comes from the
        /// picker's query result.
        /// </summary>
        private void ItemSelected()
        {
            if (picker.GetSelectedRows().Length == 0)
            {
                Utility.MsgBox.MsgBox.Show(this, "No profiles selected.");
                return;
            }
            // The direct cast needs the column to hold a boxed long.
            ProfileID = (long)picker.GetSelectedRows().First()["Profile_ProfileID"];
            ProfileName = picker.GetSelectedRows().First()["Profile_Name"].ToString();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Recurses from the root: a null parent means level ID 0, so only profiles whose
        /// ParentProfileID equals 0 start the tree. Example: A(1, parent 0) and B(2, parent 1) give
        /// one root node A with child B, and B's child list is empty. A parent stored as null, not
        /// 0, never matches at the root. Each level scans the whole list.
        /// </summary>
        public IEnumerable<ProfileHierarchy> GetProfilesHierarchy(IEnumerable<Profile> allProfiles, Profile parentProfile)
        {
            long parentProfileId = 0;
            if (parentProfile != null) parentProfileId = parentProfile.ProfileID;
            var profilesInTheLevel = allProfiles.Where(p => p.ParentProfileID == parentProfileId);
            var allProfilesInTheLevel = new Collection<ProfileHierarchy>();
            foreach (var profile in profilesInTheLevel)
                allProfilesInTheLevel.Add(new ProfileHierarchy { Profile = profile, Profiles = GetProfilesHierarchy(allProfiles, profile) });
            return allProfilesInTheLevel;
        }

        private IEnumerable<Profile> ConvertToProfile(DataTable dataTable)
        {
            var resultProfile = new List<Profile>();

            foreach (DataRow row in dataTable.Rows)
            {
                var newProfile = new Profile();
                newProfile.ProfileID = (long)row["ProfileID"];
                // DBNull becomes 0 so root profiles line up with GetProfilesHierarchy's default
                // parent ID of 0.
                newProfile.ParentProfileID = row["ParentProfileID"] == DBNull.Value ? 0 : (long)row["ParentProfileID"];
                // The column must hold a short; it is widened to long.
                newProfile.ProfileTypeID = (short)row["ProfileTypeID"];
                newProfile.Name = (string)row["Name"];
                newProfile.IsDeleted = (bool)row["IsDeleted"];
                newProfile.IsEnabled = (bool)row["IsEnabled"];
                newProfile.CreatedByUserID = (long)row["CreatedByUserID"];
                newProfile.CreatedOn = (DateTime)row["CreatedOn"];
                newProfile.ModifiedOn = (DateTime)row["ModifiedOn"];

                resultProfile.Add(newProfile);
            }
            return resultProfile.AsEnumerable();
        }
    }
}
