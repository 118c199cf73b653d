/*
 * An embeddable profile picker control that reports through events instead of a dialog result.
 * Search and Show All both go through RefreshGrid, which queries the Profile table by Name using
 * the text box; Show All first empties that text. No deleted or enabled filters are added. OK
 * raises ProfileSelected and then Close, a double-click raises only ProfileSelected, and Cancel
 * raises only Close. ProfilePickerEventArgs copies the selected rows into ID and name pairs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BRIVOVEX.Core.AdhocReport.Picker;

namespace BRIVOVEX.Core.Profile
{
    public partial class ProfilePicker : UserControl
    {
        public event EventHandler<ProfilePickerEventArgs> ProfileSelected;
        public event EventHandler Close;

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

        /// <summary>
        /// Created in code and not shown; AllowMultiSelect and PickerCacheMode read and write the
        /// picker declared in XAML, which runs the searches, not this instance.
        /// </summary>
        private DynamicPicker _basePicker = null;

        public ProfilePicker()
        {
            InitializeComponent();
            _basePicker = new DynamicPicker();
        }

        #region Events

        private void cmdSearch_Click(object sender, RoutedEventArgs e)
        {
            RefreshGrid();
        }

        /// <summary>
        /// Search string, table and columns are all set before RefreshPicklist runs; the same query
        /// runs for Show All with an empty search string.
        /// </summary>
        private void RefreshGrid()
        {
            picker.PickerSearchString = txtProfileName.Text;
            picker.PickerQueryTable = "Profile";
            picker.PickerQueryColumns.Clear();
            picker.PickerQueryColumns.Add("@C1", "Name");
            picker.RefreshPicklist();
        }

        private void cmdShowAll_Click(object sender, RoutedEventArgs e)
        {
            txtProfileName.Text = "";
            RefreshGrid();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            OnClose();
        }

        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            OnProfileSelected();
            OnClose();
        }

        /// <summary>
        /// Close is not raised here, so the host decides whether the control stays open after a
        /// double-click.
        /// </summary>
        private void picker_PickerDoubleClick(object sender, EventArgs e)
        {
            OnProfileSelected();
        }

        private void OnClose()
        {
            // Raising an event with no subscribers would throw; with no handler attached, nothing
            // happens.
            if (Close != null)
                Close(this, new EventArgs());
        }

        private void OnProfileSelected()
        {
            // The args are built from the rows selected at the moment of raising; with nothing
            // selected, SelectedProfiles is an empty array.
            if (ProfileSelected != null)
                ProfileSelected(this, new ProfilePickerEventArgs(picker.GetSelectedRows()));
        }

        #endregion
    }

    public class ProfilePickerEventArgs : EventArgs
    {
        /// <summary>
        /// Filled once in the constructor; SelectedProfiles returns a new array on each read, so
        /// callers cannot change this list.
        /// </summary>
        private readonly List<SelectedProfilesData> _selProfiles = new List<SelectedProfilesData>();

        public class SelectedProfilesData
        {
            public SelectedProfilesData(long profileID, string name)
            {
                ProfileID = profileID;
                Name = name;
            }

            public long ProfileID { get; set; }
            public string Name { get; set; }
        }

        public ProfilePickerEventArgs(DataRow[] SelectedRows)
        {
            foreach (var row in SelectedRows)
                _selProfiles.Add(new SelectedProfilesData((long)row["Profile_ProfileID"], (string)row["Profile_Name"]));
        }

        public SelectedProfilesData[] SelectedProfiles
        {
            get { return _selProfiles.ToArray(); }
        }
    }
}
