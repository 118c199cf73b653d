/*
 * Edits one custom role. On first load it builds a tree of module, system role and permission view
 * models from the cached system role and permission lists, attaches each node to the matching rows
 * of the manager's custom role dataset, and gives the tree to cvsFabData. Adding or removing
 * system roles and checking permission boxes create rows through the manager or delete them, and
 * the view models keep their Selected flags and shared per-permission counts in step. Manager must
 * be set before Loaded fires; save, cancel and close then go through the manager and the cancel
 * tracker started at load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System.ComponentModel;
using BRIVOVEX.Core.Profile;
using System.Collections.ObjectModel;
using BRIVOVEX.Core.Module;
using BRIVOVEX.Core.Permission;
using BRIVOVEX.Core.SystemRole;

namespace BRIVOVEX.Core.CustomRole
{
    /// <summary>
    /// Interaction logic for ppCustomRole.xaml
    /// </summary>
    public partial class ppCustomRole : UserControl, IPart
    {
        #region Fields

        /// <summary>
        /// Set through the Manager property before the control loads; Loaded, saving and the
        /// row-creating handlers all go through it, and ClosePart sets it back to null.
        /// </summary>
        private CustomRoleManager _manager;
        /// <summary>
        /// Taken from the manager at load; its Data dataset holds the custom role rows that the
        /// view models link to.
        /// </summary>
        private CustomRolePayload _payload;
        /// <summary>
        /// Created at load over the current row; CancelPart rolls back through it when the row is
        /// not new.
        /// </summary>
        private CancelTracker _cancelTracker;

        private readonly HotkeyCommands _hotkey = new HotkeyCommands();

        private CollectionViewSource _cvsCustomRole;
        private CollectionViewSource _cvsModule;
        private CollectionViewSource _cvsFabData;

        /// <summary>
        /// One Exists counter per permission key, handed to every Permission with that key, so a
        /// permission that several system roles share has a single count. Example: if two selected
        /// system roles both grant the same permission, its Count is 2.
        /// </summary>
        private Dictionary<String, Exists> _existsDict = new Dictionary<string, Exists>();
        #endregion

        #region Constructors

        public ppCustomRole()
        {
            // Required to initialize variables
            InitializeComponent();

            // In the designer only InitializeComponent runs; the resource lookups and hotkey
            // binding below are skipped.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // The save handler is assigned before BindCommands so the bound save hotkey has a
            // target.
            this._hotkey.SaveHotkeyCommand = this.HotkeySave_Execute;

            this._cvsCustomRole = (CollectionViewSource)FindResource("cvsCustomRole");
            this._cvsModule = (CollectionViewSource)FindResource("cvsModule");
            this._cvsFabData = (CollectionViewSource)FindResource("cvsFabData");

            this._hotkey.BindCommands(this);
        }

        private string _title = "Custom Role";


        /// <summary>
        /// Guards UserControl_Loaded so the tree is built and tracking is started only once, even
        /// if Loaded fires again.
        /// </summary>
        private bool _isLoaded = false;

        #endregion

        #region Finder/Helper Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;

            // Validation events stay unbound while the tree is built, because building writes key
            // columns into existing rows; they are rebound at the end.
            this._manager.Unbind_AllValidationEvents();

            this._payload = this._manager.Payload;

            DataSetHelper.SetPartView(this, this._cvsCustomRole);

            dsdModule dsModule = Cache.GetModuleList(true);
            DataSetHelper.SetDataSource(_cvsModule, dsModule.Module);

            // CreateData reads _payload, so it must run after the assignment above.
            ObservableCollection<Module> result = CreateData();
            _cvsFabData.Source = result;

            // Expands only the first module that has a selected role; ContainerFromItem returns
            // null if the panel has not generated that container yet, and then nothing expands.
            foreach (Module module in result)
            {
                if (module.SystemRoles.Any(s => s.Selected))
                {
                    RadPanelBarItem container = rpbSelectedSystemRoles.ItemContainerGenerator.ContainerFromItem(module) as RadPanelBarItem;
                    if (container != null)
                        container.IsExpanded = true;
                    break;
                }
            }

            // Any earlier tracker is disposed first. The new one is created after CreateData, so
            // the key writes made while building are already in the row when tracking begins.
            this._cancelTracker?.Dispose();
            this._cancelTracker = new CancelTracker(this.GetCurrentRow());
            this._cancelTracker.StartTracking();

            this._manager.Bind_AllValidationEvents();

            this._isLoaded = true;
        }

        /// <summary>
        /// Returns the custom role row that cvsCustomRole currently points to; cancelling, profile
        /// picking, adding roles and the cancel tracker all act on it.
        /// </summary>
        public dsdCustomRole.CustomRoleRow GetCurrentRow()
        {
            return DataSetHelper.GetDataRowFromViewSource<dsdCustomRole.CustomRoleRow>(_cvsCustomRole);
        }

        #endregion

        #region IPart Implementation
        public event EventHandler PartTitleChanged;

        public string PartTitle
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                // Raised on every set, even when the title is unchanged.
                if (this.PartTitleChanged != null)
                    this.PartTitleChanged(this, new EventArgs());
            }
        }

        public ManagerBase Manager
        {
            get
            {
                return this._manager;
            }
            set
            {
                // The cast throws if a ManagerBase of another type is assigned.
                this._manager = (CustomRoleManager)value;
            }
        }

        public bool IsNewRow { get; set; }

        /// <summary>
        /// Releases the tracker and manager and always returns true.
        /// </summary>
        public bool ClosePart()
        {
            this._cancelTracker?.Dispose();
            this._cancelTracker = null;
            this._manager = null;

            return true;
        }

        public void CancelPart()
        {
            // A new row is removed outright; an existing row is restored through the tracker
            // started at load.
            if (this.IsNewRow)
                this.GetCurrentRow().Delete();
            else
                this._cancelTracker.Rollback();
        }

        #endregion

        #region Event Handlers
        private void HotkeySave_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.SaveItem();
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            this.SaveItem();
        }

	    private void cmdCopy_Click(object sender, RoutedEventArgs e)
	    {
		    // Copy takes the whole payload dataset, including its system role and permission link
		    // rows.
		    var data = (dsdCustomRole) this._payload.Data.Copy();

		    // The copied role's ID, Name and Description columns go through DefaultColumns, and
		    // SetAdded marks the copy as added, so a separate manager opens it as a new role while
		    // this part keeps the original.
		    DataSetHelper.DefaultColumns(data.CustomRole, data.CustomRole.CustomRoleIDColumn, data.CustomRole.NameColumn, data.CustomRole.DescriptionColumn);

		    DataSetHelper.SetAdded(data);

		    new CustomRoleManager().OpenFromDataSet(data, false);
	    }

        private void cmdListUsers_Click(object sender, RoutedEventArgs e)
        {
            this._manager.ListUsers();
        }

        private void cmdAdd_Click(object sender, RoutedEventArgs e)
        {
            // Keeps only SystemRole items that are not yet selected, which drops module headers
            // and roles already added; ToList fixes the list before the selection is cleared.
            this.AddSelectedRoles(rpbAvailableSystemRoles.SelectedItems.Where(i => i is SystemRole && ((SystemRole)i).Selected == false).Cast<SystemRole>().ToList());
            rpbAvailableSystemRoles.SelectedItems.Clear();
        }

        private void rpbAvailableSystemRoles_ItemDoubleClick(object sender, RadRoutedEventArgs e)
        {
            this.AddSelectedRoles(rpbAvailableSystemRoles.SelectedItems.Where(i => i is SystemRole && ((SystemRole)i).Selected == false).Cast<SystemRole>().ToList());
            rpbAvailableSystemRoles.SelectedItems.Clear();
        }

        private void cmdRemove_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of adding: only roles that are currently selected are removed.
            this.RemoveSelectedRoles(rpbSelectedSystemRoles.SelectedItems.Where(i => i is SystemRole && ((SystemRole)i).Selected == true).Cast<SystemRole>().ToList());
            rpbSelectedSystemRoles.SelectedItems.Clear();
        }

        private void rpbSelectedSystemRoles_ItemDoubleClick(object sender, RadRoutedEventArgs e)
        {
            this.RemoveSelectedRoles(rpbSelectedSystemRoles.SelectedItems.Where(i => i is SystemRole && ((SystemRole)i).Selected == true).Cast<SystemRole>().ToList());
            rpbSelectedSystemRoles.SelectedItems.Clear();
        }

        /// <summary>
        /// IsChecked is bound one way, so the model changes only here. Mandatory permissions are
        /// skipped because AddCRSystemRoleRow already sets them. The checkbox is enabled only while
        /// its system role is selected. The binding also raises Checked and Unchecked when the model
        /// changed first (on load, or through the other panel's box): then nothing is left to do.
        /// </summary>
        private void chbCustomRolePermission_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            Permission p = cb.Tag as Permission;
            // The new row is created under the system role's row, and AddCRSRPermissionRow stamps
            // both keys on it and raises the shared count.
            if (!p.Mandatory && !p.Selected)
                p.AddCRSRPermissionRow(this._manager.AddCustomRoleSystemRolePermissionRow(this._payload.Data.CustomRoleSystemRolePermission, p.SystemRole.CRSystemRoleRow));
        }

        private void chbCustomRolePermission_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            Permission p = cb.Tag as Permission;
            // Only an optional permission that holds a row is undone; RemoveCRSRPermissionRow
            // clears Selected, lowers the shared count and deletes the row.
            if (!p.Mandatory && p.Selected)
                p.RemoveCRSRPermissionRow();
        }

        private void cmdProfilePicker_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The blur and the wait cursor are undone in finally, whether the dialog is
                // cancelled, confirmed or throws.
                this.Manager.Viewer.BlurWindow(true);
                ProfilePickerDialog d = new ProfilePickerDialog();
                d.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Single selection, so only ProfileID is read from the dialog.
                d.AllowMultiSelect = false;
                if (d.ShowDialog() == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    this.GetCurrentRow().ProfileID = d.ProfileID.Value;
                }
            }
            finally
            {
                this.Manager.Viewer.BlurWindow(false);
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #region Helper Methods

        private void SaveItem()
        {
            // The focused text box's value is pushed to its source before Save, so a hotkey save
            // that leaves focus in the box still includes the typed text; the box's selection is
            // restored afterwards.
            CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);

            this._manager.Save(true);

            CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
        }

        private void AddSelectedRoles(List<SystemRole> selectedRoles)
        {
            // Each role gets a new row from the manager under the current custom role row;
            // AddCRSystemRoleRow then stamps the role key, selects its mandatory permissions and
            // marks the role and its module selected.
            foreach (var systemRole in selectedRoles)
                systemRole.AddCRSystemRoleRow(this._manager.AddCustomRoleSystemRoleRow(this._payload.Data.CustomRoleSystemRole, this.GetCurrentRow()));

            // Each affected module is expanded once in the selected panel so the added roles are
            // in view; modules whose containers are not generated yet are skipped.
            foreach (var module in selectedRoles.Select(m => m.Module).Distinct())
            {
                RadPanelBarItem container = rpbSelectedSystemRoles.ItemContainerGenerator.ContainerFromItem(module) as RadPanelBarItem;
                if (container != null)
                    container.IsExpanded = true;
            }
        }

        private void RemoveSelectedRoles(List<SystemRole> selectedRoles)
        {
            // Each removal deletes the role's row and deselects all its selected permissions,
            // lowering their shared counts.
            foreach (var systemRole in selectedRoles)
                systemRole.RemoveCRSystemRoleRow();
        }

        private ObservableCollection<Module> CreateData()
        {
            dsdSystemRole dsSystemRole = Cache.GetSystemRoleList(true);
            dsdPermission dsPermission = Cache.GetPermissionList(true);

            ObservableCollection<Module> results = new ObservableCollection<Module>();

            // Modules keep the order in which their first system role row appears; a linear search
            // finds an existing module by key.
            foreach (dsdSystemRole.SystemRoleRow sysRow in dsSystemRole.SystemRole)
            {
                Module module = results.Where(m => m.ModuleKey == sysRow.ModuleKey).FirstOrDefault();
                if (module == null)
                {
                    module = new Module(sysRow.ModuleKey);
                    results.Add(module);
                }

                // The first link row for this system role, or null when the role is not part of
                // the custom role.
                dsdCustomRole.CustomRoleSystemRoleRow crsRow = this._payload.Data.CustomRoleSystemRole.Where(crs => crs.SystemRoleKey == sysRow.SystemRoleKey).FirstOrDefault();
                SystemRole systemRole = new SystemRole(module, sysRow.SystemRoleKey, sysRow.Name, sysRow.Description);

                foreach (var sysPermRow in sysRow.GetSystemRolePermissionRows())
                {
                    // A counter is created the first time a key is seen and reused for later
                    // system roles that carry the same permission.
                    if (!this._existsDict.ContainsKey(sysPermRow.PermissionKey))
                        this._existsDict.Add(sysPermRow.PermissionKey, new Exists());

                    dsdPermission.PermissionRow permRow = dsPermission.Permission.FindByPermissionKey(sysPermRow.PermissionKey);
                    Permission permission = new Permission(systemRole, this._existsDict[sysPermRow.PermissionKey], sysPermRow.PermissionKey, permRow.Name, sysPermRow.IsMandatory, sysPermRow.IsVisible);

                    // Saved permission rows are attached before the role row, so the selections
                    // and counts match what was stored.
                    if (crsRow != null)
                        permission.AddCRSRPermissionRow(crsRow.GetCustomRoleSystemRolePermissionRows().Where(p => p.PermissionKey == sysPermRow.PermissionKey).FirstOrDefault());
                }

                // A null row leaves the role unselected; otherwise the role and its module are
                // marked selected and its mandatory permissions are selected, which raises their
                // counts.
                systemRole.AddCRSystemRoleRow(crsRow);
            }

            return results;
        }

        #endregion
        #region Internal Classes
        /// <summary>
        /// Groups system roles by module key. Selected is set when a role is added and recomputed
        /// when one is removed, so it stays true while at least one of the module's roles is
        /// selected.
        /// </summary>
        public class Module : ViewModelBase
        {
            private string _moduleKey;
            private bool _selected;

            private ObservableCollection<SystemRole> _systemRoles;

            public string ModuleKey { get { return this._moduleKey; } }
            public bool Selected
            {
                get { return this._selected; }
                set
                {
                    if (this._selected == value) return;
                    this._selected = value;
                    OnPropertyChanged(() => Selected);
                }
            }
            public ObservableCollection<SystemRole> SystemRoles
            {
                get
                {
                    return this._systemRoles;
                }
            }

            public Module(string moduleKey)
            {
                this._moduleKey = moduleKey;
                this._systemRoles = new ObservableCollection<SystemRole>();
            }

            /// <summary>
            /// Called from the SystemRole constructor, so a role is listed in its module as soon as
            /// it is created.
            /// </summary>
            public void AddSystemRole(SystemRole systemRole)
            {
                this._systemRoles.Add(systemRole);
            }
        }

        /// <summary>
        /// One system role, holding its link row while it belongs to the custom role;
        /// AddCRSystemRoleRow sets the row and Selected together, and RemoveCRSystemRoleRow clears
        /// both.
        /// </summary>
        public class SystemRole : ViewModelBase
        {
            private dsdCustomRole.CustomRoleSystemRoleRow _crSystemRoleRow;
            private Module _module;
            private string _systemRoleKey;
            private string _name;
            private string _description;
            private bool _selected;

            /// <summary>
            /// Stays Collapsed until a visible permission is added. No change notification is
            /// raised, so the value relies on all permissions being added before the tree is handed
            /// to the view source.
            /// </summary>
            private Visibility _permissionsVisible = Visibility.Collapsed;

            private ObservableCollection<Permission> _permissions = new ObservableCollection<Permission>();

            public dsdCustomRole.CustomRoleSystemRoleRow CRSystemRoleRow { get { return this._crSystemRoleRow; } }
            public Module Module { get { return this._module; } }
            public string SystemRoleKey { get { return this._systemRoleKey; } }
            public string Name { get { return this._name; } }
            public string Description { get { return this._description; } }
            public Visibility PermissionsVisible { get { return this._permissionsVisible; } }
            public bool Selected
            {
                get { return this._selected; }
                set
                {
                    if (this._selected == value) return;
                    this._selected = value;
                    OnPropertyChanged(() => Selected);
                }
            }
            public ObservableCollection<Permission> Permissions { get { return this._permissions; } }

            public SystemRole(Module module, string systemRoleKey, string name, string description)
            {
                this._module = module;
                this._systemRoleKey = systemRoleKey;
                this._name = name;
                this._description = description;

                this._module.AddSystemRole(this);
            }

            public void AddCRSystemRoleRow(dsdCustomRole.CustomRoleSystemRoleRow crSystemRoleRow)
            {
                // A null row means the role is not in the custom role, so nothing changes.
                if (crSystemRoleRow != null)
                {
                    this._crSystemRoleRow = crSystemRoleRow;
                    // Writing the role key links a newly created, empty row to this role.
                    crSystemRoleRow.SystemRoleKey = this.SystemRoleKey;

                    //Handle Mandatory Permissions
                    foreach (var permission in this._permissions.Where(p => p.Mandatory))
                    {
                        // Mandatory permissions are marked granted here, not through a permission
                        // row. Example: if two selected roles both carry mandatory permission P,
                        // P's shared Count reaches 2.
                        permission.Selected = true;
                        permission.Exists.Count++;
                    }

                    //User the Action to update the UI
                    Selected = true;
                    this._module.Selected = true;
                }
            }

            public void RemoveCRSystemRoleRow()
            {
                if (this._crSystemRoleRow != null)
                {
                    // Selected is cleared first so the Any check below ignores this role; the
                    // module stays selected while another of its roles is selected.
                    Selected = false;
                    this._module.Selected = this.Module.SystemRoles.Any(s => s.Selected == true);
                    // The row is deleted and the reference dropped, so a second call does nothing.
                    this._crSystemRoleRow.Delete();
                    this._crSystemRoleRow = null;
                    //Clear Selected Permissions
                    foreach (var permission in this._permissions.Where(p => p.Selected))
                    {
                        // Every selected permission, mandatory or optional, is deselected and its
                        // shared count lowered.
                        permission.Selected = false;
                        permission.Exists.Count--;
                    }
                }
            }

            public void AddPermission(Permission permission)
            {
                this._permissions.Add(permission);

                // One visible permission is enough to show the role's permission area.
                if (permission.Visibility == Visibility.Visible)
                    this._permissionsVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// One permission of one system role; its Exists instance is shared with every Permission
        /// that has the same key.
        /// </summary>
        public class Permission : ViewModelBase
        {
            private dsdCustomRole.CustomRoleSystemRolePermissionRow _crsrPermissionRow;
            private SystemRole _systemRole;
            private Exists _exists;
            private String _permissionKey;
            private String _name;
            private Boolean _mandatory;
            private Visibility _visibility;
            private Boolean _selected;

            public SystemRole SystemRole { get { return this._systemRole; } }
            public Exists Exists { get { return this._exists; } }
            public String PermissionKey { get { return this._permissionKey; } }
            public String Name { get { return this._name; } }
            public Boolean Mandatory { get { return this._mandatory; } }
            public Visibility Visibility { get { return this._visibility; } }
            public Boolean Selected
            {
                get { return this._selected; }
                set
                {
                    if (this._selected == value) return;
                    this._selected = value;
                    OnPropertyChanged(() => Selected);
                }
            }

            public Permission(SystemRole systemRole, Exists exists, String permissionKey, String name, Boolean mandatory, Boolean visible)
            {
                this._systemRole = systemRole;
                this._exists = exists;
                this._permissionKey = permissionKey;
                this._name = name;
                this._mandatory = mandatory;
                this._visibility = visible == true ? Visibility.Visible : Visibility.Collapsed;

                // Registers itself with its role, which also updates the role's
                // PermissionsVisible.
                this._systemRole.AddPermission(this);
            }

            public void AddCRSRPermissionRow(dsdCustomRole.CustomRoleSystemRolePermissionRow crsrPermissionRow)
            {
                if (crsrPermissionRow != null)
                {
                    // Both keys are written so an empty row from the manager is linked to this
                    // role and permission.
                    this._crsrPermissionRow = crsrPermissionRow;
                    this._crsrPermissionRow.SystemRoleKey = this.SystemRole.SystemRoleKey;
                    this._crsrPermissionRow.PermissionKey = this.PermissionKey;

                    // Raises the count shared by every role that holds this permission.
                    this._exists.Count++;

                    //Use the method for updating the UI
                    this.Selected = true;
                }
            }

            public void RemoveCRSRPermissionRow()
            {
                // Without a row nothing happens; permissions selected only through their role's
                // mandatory handling are cleared by RemoveCRSystemRoleRow instead.
                if (this._crsrPermissionRow != null)
                {
                    //Use the method for updating the UI
                    Selected = false;

                    //Update Exists
                    this._exists.Count--;
                    this._crsrPermissionRow.Delete();
                    this._crsrPermissionRow = null;
                }
            }

            public override string ToString()
            {
                // Optional permissions get the suffix (O) after a space; mandatory ones show only
                // the name.
                return string.Format("{0}{1}", this.Name, this.Mandatory ? "" : " (O)");
            }
        }

        /// <summary>
        /// Shared count of how many selected links grant one permission key; the setter notifies on
        /// every assignment, including each ++ and --.
        /// </summary>
        public class Exists : ViewModelBase
        {
            private int _count;
            public int Count
            {
                get
                {
                    return _count;
                }
                set
                {
                    this._count = value;
                    OnPropertyChanged(() => Count);
                }
            }

            public Exists()
            {
                Count = 0;
            }
        }
        #endregion
    }
}
