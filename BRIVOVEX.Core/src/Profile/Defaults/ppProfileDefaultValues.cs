/*
 * This control edits per-profile default values for the fields of one dictionary table inside a
 * viewer. Manager must be set before Loaded fires, because loading reads the manager's payload and
 * fabricated dataset, and the control shares that same dataset object. On first load it builds the
 * available properties from stored defaults plus the table's fields, makes value rows for the
 * selected ones, and fills a tree of profiles. Choosing a profile in the tree clears the value
 * rows and refills them from cached defaults, split into own and inherited values. Save hands
 * pending edits to the manager, and the field selection dialog can add more value rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Data;

using BRIVOVEX.Core;
using BRIVOVEX.Core.AdhocReport.DynamicGrid;
using BRIVOVEX.Core.DataDictionary;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Profile;
using BRIVOVEX.Core.Profile.Defaults;
using BRIVOVEX.Core.Prop;
using BRIVOVEX.Core.Utility;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace BRIVOVEX.Core.Profile.Defaults
{
    public partial class ppProfileDefaultValues : UserControl, IPart, ISupportHeader
    {
        // Core data used throughout this control
        private ProfileDefaultValuesManager _manager;
        /// <summary>
        /// Arrives holding the dictionary and table IDs. This control fills in DatabasePrefix,
        /// TableName and SelectedProfileID for the manager and the field dialog.
        /// </summary>
        private ProfileDefaultValuesPayload _payload;
        /// <summary>
        /// Same dataset object as the manager's, so edits made here are what the manager saves.
        /// </summary>
        private dsdFabricatedData _fabData;

        // Bindable/nonbindable controls
        private CollectionViewSource _cvsPropertyValues;
        /// <summary>
        /// Bound to the ProfileHierarchy nodes built on load, which feed the profile tree.
        /// </summary>
        private CollectionViewSource _cvsProfileData;

        // Variables
        private bool _isLoaded = false;
        private bool _hasAccess = false;
        private long _userID;
        /// <summary>
        /// When true, the tree is anchored on the session user's own ProfileID. When false, it uses
        /// the cached original profile ID.
        /// </summary>
        private bool _useCurrentProfile = false;
        private String _title = "Profile Default Values";

        /// <summary>
        /// The Depth-0 row of the profile tree data. It sets where the hierarchy starts and which
        /// node is expanded when the tree loads.
        /// </summary>
        private Profile _rootProfile;

        #region Constructors

        public ppProfileDefaultValues(bool useCurrentProfile = false)
        {
            this.InitializeComponent();

            // All three roles are required, and here they only gate the Select Fields button.
            this._hasAccess = Roles.HasAccess(new[] { "BRIVOVEX_CanSelectProfileDefaultValues" }) && Roles.HasAccess(new[] { "ProfileRead" }) && Roles.HasAccess(new[] { "ProfileWrite" });

            this._cvsPropertyValues = (CollectionViewSource)this.FindResource("cvsPropertyValues");
            this._cvsProfileData = (CollectionViewSource)this.FindResource("cvsProfileData");

            this._useCurrentProfile = useCurrentProfile;
        }

        #endregion Constructors

        #region IPart Implementation

        public event EventHandler PartTitleChanged;

        /// <summary>
        /// Gets/Sets the display name for this part
        /// </summary>
        public String PartTitle
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;

                // Raised on every set, even when the new title equals the old one.
                if (PartTitleChanged != null)
                {
                    PartTitleChanged(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Used to get or set the manager object associated with this part
        /// </summary>
        public ManagerBase Manager { get { return _manager; } set { _manager = (ProfileDefaultValuesManager)value; } }


        /// <summary>
        /// Closes this part.
        /// </summary>
        /// <returns></returns>
        public bool ClosePart()
        {
            // Only drops the manager reference; closing is never refused.
            _manager = null;
            return true;
        }


        /// <summary>
        /// Cancels the part
        /// </summary>
        public void CancelPart()
        {
            // Nothing to do
        }

        
        /// <summary>
        /// Used to check if this current part is a 'new' record.
        /// </summary>
        public bool IsNewRow
        {
            get;
            set;
        }

        #endregion IPart Implementation

        #region ISupportHeader Implementation

        /// <summary>
        /// Provides header content for DataEntryViewer
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetHeaderContent()
        {
            // Remove from grid content and place in this viewer or else we will get an error
            grd.Children.Remove(ribbonView);
            
            return ribbonView;
        }

        #endregion ISupportHeader Implementatio

        #region Event Handlers

        /// <summary>
        /// When this control is loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Run once
            if (this._isLoaded)
                return;

            // The flag and the unsubscribe both keep the load work from running again if the
            // control is re-added to a visual tree.
            this._isLoaded = true;

            // Unregister event since we are now loaded.
            this.Loaded -= UserControl_Loaded;

            // Turn on virtualization for the very large set of default properties
            tvProfileTree.IsVirtualizing = true;

            tvProfileTree.SetValue(TreeViewPanel.VirtualizationModeProperty, Telerik.Windows.Controls.TreeView.VirtualizationMode.Recycling);


            // Benign evaluation
            this._payload = this._manager._payload;
            // Reads straight from the manager, so Manager must already be assigned when the
            // control loads.
            this._fabData = this._manager._fabData;
            this._userID = Cache.GetSessionInfo().User[0].UserID;


            // If we have access restrictions, it will be handled via roles/permissions
            // through this control being loaded as part of the viewer.  Here, we will
            // restrict based on other controls.
            cmdSelectFields.IsEnabled = this._hasAccess;

            // Load data
            this.CreateAvailableProperiesFabData();
            // Available properties must be built first, because value rows are created only for
            // available properties that are selected.
            this.CreatePropertyValuesFabData();
            // Marks the freshly built rows as unchanged, so later user edits are the only pending
            // changes in the dataset.
            this._fabData.AcceptChanges();
            DataSetHelper.SetDataSource(this._cvsPropertyValues, this._fabData.ProfilePropertyValues);


            // Load Profiles
            IProfile client = WCF.Create<IProfile>();
            long profileid = 0;

            if (this._useCurrentProfile) { 
                profileid = Cache.GetSessionInfo().User[0].ProfileID;
            } else {
                    // The profile ID chosen here is the one the service builds the tree data
                    // around.
                    profileid = Cache.GetOriginalProfileID();
            }
                
            DataSet ds = client.GetProfileTree(Cache.GetSessionInfo().User[0].UserID, profileid);

            // The row with Depth 0 becomes the root.
            this._rootProfile = this.GetRootProfile(ds.Tables[0]);

            // Starting from the root's parent ID puts the root itself at the top level. Example:
            // root 10 with parent 3, and profiles 11 and 12 with parent 10, gives one top node 10
            // holding 11 and 12.
            IEnumerable<ProfileHierarchy> profileHierarchy = GetProfilesHierarchy(ConvertToProfile(ds.Tables[0]), null, this._rootProfile.ParentProfileID);
            DataSetHelper.SetDataSource(this._cvsProfileData, profileHierarchy);
        }


        #region Toolbar Methods

        /// <summary>
        /// When button save is clicked
        /// </summary>
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {

            // Pushes text typed in the focused box into its binding first, so a value not yet
            // committed is included in the change check and the save.
            CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);

            // Nothing is saved unless a profile is selected in the tree.
            if (this._manager.HasChanges() && tvProfileTree.SelectedItems.Count > 0)
            {
                if (this._manager.Save(false))
                {
                    // After a successful save, the rows are marked clean so the same edits are not
                    // reported as pending again.
                    this._fabData.AcceptChanges();
                }
            }

            CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
        }


        /// <summary>
        /// Displays the column selection menu
        /// </summary>
        private void cmdSelectFields_Click(object sender, RoutedEventArgs e)
        {
            ProfileDefaultsFieldSelection dlg = new ProfileDefaultsFieldSelection();
            dlg.SetDataBindings(this._payload, this._fabData);
            dlg.ShowDialog();

            // DialogResult is true only after OK. Rows are then added for newly selected fields,
            // while rows for fields that were unticked stay in place.
            if (dlg.DialogResult == true)
            {
                CreatePropertyValuesFabData();
            }
        }

        #endregion Toolbar Methods

        #region Content Area Event Handers

        /// <summary>
        /// On the Profile Combo Viewer
        /// </summary>
        private void tvProfileTree_PreviewSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Asks only when the manager reports pending changes. On Cancel the event is marked
            // handled so the tree keeps its current selection.
            if (this._manager.HasChanges())
            {
                MessageBoxResult result = Utility.MsgBox.MsgBox.Show("Any unsaved data will be lost when changing the Profile selection.  Do you wish to proceed?", "Unsaved Data", MessageBoxButton.OKCancel);

			    if (result == MessageBoxResult.Cancel)
			    {
				    e.Handled = true;
			    }
            }
        }


        private void tvProfileTree_Selected(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            //Enable the DefaultValues
            icDefaultValues.IsEnabled = true;
            // Dirty tracking is switched off while rows are cleared and reloaded. It is switched
            // back on over the dataset only after AcceptChanges, so the reload itself does not
            // count as a user edit.
            this._manager.Viewer.UnDirtyMainWindow();
            this.ClearDefaultValues();
            // A node without a Profile leaves all values cleared and skips loading and re-arming
            // dirty tracking.
            Profile selectedProfileID = ((ProfileHierarchy)tvProfileTree.SelectedItem).Profile;
            if (selectedProfileID == null)
                return;
            this.LoadDefaultValues(selectedProfileID.ProfileID);
            this._fabData.AcceptChanges();
            this._payload.SelectedProfileID = selectedProfileID.ProfileID;
            this._manager.Viewer.DirtyMainWindow(new DataSet[] { this._fabData });
        }

        private void ClearDefaultValues()
        {
            // Every value row keeps its place but loses both values, so nothing from the previous
            // profile carries over.
            foreach (dsdFabricatedData.ProfilePropertyValuesRow item in _fabData.ProfilePropertyValues)
            {
                item.SetPropertyValueNull();
                item.SetInheritedValueNull(); 
            }
        }

        private void LoadDefaultValues(long profileID)
        {
            // Entries with Depth 0 belong to this profile itself. Any other depth is treated as a
            // value inherited from above.
            List<DefaultProperty> propertyDefaults = PropCache.GetProfileDefaults(profileID);
            foreach (DefaultProperty def in propertyDefaults)
            {
                // Defaults with no matching value row, meaning properties that are not selected,
                // are ignored.
                var defRow = this._fabData.ProfilePropertyValues.Where(p => p.PropertyName.Equals(def.PropertyName)).FirstOrDefault();
                if (defRow != null)
                {
                    // Each matched row is stamped with this profile, even when it only receives an
                    // inherited value.
                    defRow.ProfileID = profileID;

                    if (def.Depth == 0)
                        defRow.PropertyValue = def.PropertyValue;
                    else
                    {
                        // The first inherited entry in list order wins. Example: Depth 2 with
                        // value B, then Depth 1 with value A, for the same property leaves
                        // InheritedValue as B.
                        if (!defRow.IsInheritedValueNull())
                            continue;
                        else
                            defRow.InheritedValue = def.PropertyValue;
                    }
                }
            }
        }

        #endregion Content Area Event Handers

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Builds the fabricated list of properties available for selection
        /// </summary>
        private void CreateAvailableProperiesFabData()
        {
            IDataDictionary dds = WCF.Create<IDataDictionary>();
            // Only the first prefix row and the first table row are used, so the result must hold
            // at least one of each.
            dsdDictionaryTable dataDictionary = dds.Load_Table(Cache.SessionToken, true, this._payload.DictionaryID, this._payload.DictionaryTableID);

            this._payload.DatabasePrefix = dataDictionary.DictionaryPrefix[0].LogicalNamePrefix;
            this._payload.TableName = dataDictionary.DictionaryTable[0].TableName;

            IPropertyRef propService = WCF.Create<IPropertyRef>();
            dsdPropertyRef data = propService.LoadDefaults(Cache.SessionToken, this._payload.DatabasePrefix, this._payload.TableName);

            var propRows = (dsdPropertyRef.PropertyRow[])data.Tables[0].Select();
            // Example: prefix XY and table Orders give DEF_XY_Orders_, so the property
            // DEF_XY_Orders_Status maps to column Status.
            string prefix = String.Format("DEF_{0}_{1}_", this._payload.DatabasePrefix, this._payload.TableName);
            string columnName;

            foreach (var propRow in propRows)
            {
                // Replace removes every occurrence of the prefix text, not just the leading one.
                columnName = propRow.PropertyName.Replace(prefix, "");

                this._fabData.AvailableProperties.AddAvailablePropertiesRow(propRow.PropertyName, propRow.Description, propRow.IsDeployment, propRow.IsSession,
                    propRow.IsProfile, true, columnName, true, -1);
            }

            // Add table's list or fields
            var tableFields = dataDictionary.DictionaryTable[0].GetDictionaryTableFieldRows();

            for (int i = 0; i < tableFields.Length; i++)
            {
                var field = tableFields[i];
                // A table field that already has a stored default keeps its row and gains the real
                // field ID. Any other field gets a new row named prefix plus field name, with the
                // field's ID in place of -1.
                var availableField = this._fabData.AvailableProperties.Where(c => c.ColumnName.Equals(field.FieldName)).FirstOrDefault();
                if (availableField == null)
                    this._fabData.AvailableProperties.AddAvailablePropertiesRow(String.Format("{0}{1}", prefix, field.FieldName), "", false, false, true, false, field.FieldName, false, field.DictionaryTableFieldID);
                else
                    availableField.DictionaryTableFieldID = field.DictionaryTableFieldID;
            }
        }


        /// <summary>
        /// Builds fabricated list of property values based on user property selection
        /// </summary>
        private void CreatePropertyValuesFabData()
        {
            // The query runs fresh over the current selection flags. Rows are only added, never
            // removed, and a property that already has a value row is skipped.
            var selectedProps = this._fabData.AvailableProperties.Where(i => i.IsSelected == true);

            foreach (var field in selectedProps)
            {
                var existField = this._fabData.ProfilePropertyValues.Where(c => c.PropertyName.Equals(field.PropertyName)).FirstOrDefault();

                if (existField == null)
                {
                    this._fabData.ProfilePropertyValues.AddProfilePropertyValuesRow(-1, field.PropertyName, field.Description, "", true, this._payload.DatabasePrefix,
                        field.ColumnName, "", field.DictionaryTableFieldID);
                }
                
            }
        }

        /// <summary>
        /// Gets business object profile hierarchy
        /// </summary>
        /// <param name="allProfiles">All profiles</param>
        /// <param name="parentProfile">Root parent profile</param>
        /// <param name="parentProfileID">Parent Profile ID</param>
        /// <returns>
        /// Enumeration of profile hierarchy
        /// </returns>
        public IEnumerable<ProfileHierarchy> GetProfilesHierarchy(IEnumerable<Profile> allProfiles, Profile parentProfile, long? parentProfileID = 0)
        {
            // A missing ID counts as 0. When a parent profile is given, as in the recursive calls,
            // its ID overrides the argument.
            long parentProfileId = !parentProfileID.HasValue ? 0 : parentProfileID.Value;
            if (parentProfile != null)
                parentProfileId = parentProfile.ProfileID;

            // Each level scans the full profile list for children, and Profiles is built eagerly
            // because the result is a filled Collection.
            var childProfiles = allProfiles.Where(p => p.ParentProfileID == parentProfileId);
            var ret = new Collection<ProfileHierarchy>();
            foreach (var child in childProfiles)
                ret.Add(new ProfileHierarchy { Profile = child, Profiles = GetProfilesHierarchy(allProfiles, child) });
            return ret;
        }

        private Profile GetRootProfile(DataTable dataTable)
        {
            Profile ret = null;
            // Takes the first row whose Depth converts to 0, or null if there is none.
            DataRow dataRow = dataTable.AsEnumerable().Where(x => Convert.ToInt16(x["Depth"]) == 0).FirstOrDefault();
            if (dataRow != null)
            {
                ret = new Profile();
                ret.ProfileID = (long)dataRow["ProfileID"];
                // A null parent is stored as 0, which matches the default starting ID in
                // GetProfilesHierarchy.
                ret.ParentProfileID = dataRow["ParentProfileID"] == DBNull.Value ? 0 : (long)dataRow["ParentProfileID"];
                // These direct casts need the exact column types (long, short, bool, string,
                // DateTime); any other type throws InvalidCastException.
                ret.ProfileTypeID = (short)dataRow["ProfileTypeID"];
                ret.Name = (string)dataRow["Name"];
                ret.IsDeleted = (bool)dataRow["IsDeleted"];
                ret.IsEnabled = (bool)dataRow["IsEnabled"];
                ret.CreatedByUserID = (long)dataRow["CreatedByUserID"];
                ret.CreatedOn = (DateTime)dataRow["CreatedOn"];
                ret.ModifiedOn = (DateTime)dataRow["ModifiedOn"];
            }
            return ret;
        }

        /// <summary>
        /// Converts Data table to business objects
        /// </summary>
        /// <param name="dataTable">Data Table</param>
        /// <returns>List of business objects</returns>
        private IEnumerable<Profile> ConvertToProfile(DataTable dataTable)
        {
            List<Profile> ret = new List<Profile>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                var profile = new Profile();

                profile.ProfileID = (long)dataRow["ProfileID"];
                // Uses the same mapping as GetRootProfile, with a null parent mapped to 0 so
                // top-level profiles match a starting ID of 0.
                profile.ParentProfileID = dataRow["ParentProfileID"] == DBNull.Value ? 0 : (long)dataRow["ParentProfileID"];
                profile.ProfileTypeID = (short)dataRow["ProfileTypeID"];
                profile.Name = (string)dataRow["Name"];
                profile.IsDeleted = (bool)dataRow["IsDeleted"];
                profile.IsEnabled = (bool)dataRow["IsEnabled"];
                profile.CreatedByUserID = (long)dataRow["CreatedByUserID"];
                profile.CreatedOn = (DateTime)dataRow["CreatedOn"];
                profile.ModifiedOn = (DateTime)dataRow["ModifiedOn"];

                ret.Add(profile);
            }

            return ret.AsEnumerable();
        }

        #endregion Methods

        private void tvProfileTree_Loaded(object sender, RoutedEventArgs e)
        {
            // Finds the root's node by its ID as a path and expands it, so its children show when
            // the tree first appears.
            var item = this.tvProfileTree.GetItemByPath(this._rootProfile.ProfileID.ToString());

            if (item != null)
            {
                item.IsExpanded = true;
            }
        }
    }
}
