/*
 * Edits one profile held in the ProfileManager's dataset. The first Loaded event binds the view
 * sources for profile types, the profile row, property references and permissions, subscribes to
 * row changes and starts a CancelTracker on the current row. Manager must therefore be set before
 * the control loads. Save checks the name and type, pushes the bound values into the row and calls
 * the manager. Cancel deletes a new row or rolls back the tracked one. Properties are edited in a
 * separate hierarchy table supplied through ProfilePropertyData, and permissions are edited as
 * child rows in the dataset. ClosePart unhooks the handlers and releases the references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Portal;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Utility.Undo;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.Profile.Admin {
	/// <summary>
	/// Interaction logic for ppProfile.xaml
	/// </summary>
	public partial class ppProfile : UserControl, IPart, ISupportHeader {
		private string _title = "Profile Editor";

	 	/// <summary>
	 	/// The setter raises PartTitleChanged on every assignment, even when the value is
	 	/// unchanged.
	 	/// </summary>
	 	public string PartTitle {
	        get { return _title; } 
			set {
				_title = value;
                if (this.PartTitleChanged != null)
                    this.PartTitleChanged(this, new EventArgs());
            }
		}

	    public event EventHandler PartTitleChanged;
	    private ProfileManager _manager;

	    /// <summary>
	    /// The setter casts, so assigning any manager that is not a ProfileManager throws
	    /// InvalidCastException.
	    /// </summary>
	    public ManagerBase Manager {
	        get { return _manager; }
	        set {
				_manager = (ProfileManager)value;
            }
        }
        
        /// <summary>
        /// Decides what CancelPart does: delete the row when true, roll back tracked changes when
        /// false.
        /// </summary>
        public Boolean IsNewRow {get;set;}

        CancelTracker _cancelTracker;

        public ppProfile() {
            InitializeComponent();
        }

        private bool _isLoaded = false;
        /// <summary>
        /// Setting the flag and removing the handler both ensure the setup below runs once. In the
        /// designer the method returns after setting the flag, so no data is touched there.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            if (_isLoaded) return;
            _isLoaded = true;

            if (DesignerProperties.GetIsInDesignMode(this)) return;
            
            Loaded -= new RoutedEventHandler(UserControl_Loaded);

			DataSetHelper.SetDataSource(FindResource("cvsProfileTypes"), Cache.GetProfileTypeList(Cache.GetSessionInfo().User[0].ProfileID, false).ProfileType);

			DataSetHelper.SetPartView(this, FindResource("cvsProfile"));
			_data = _manager.Data;
			_data.Profile.RowChanged += Profile_RowChanged;
			_data.ProfilePermission.RowChanged += ProfilePermission_RowChanged;

            // The property and permission reference list is fetched from the service once per
            // instance and then reused.
            if (_ref == null) {
                var pSvc = WCF.Create<IProfile>();
                _ref = pSvc.GetProfilePropertyRefList(Cache.SessionToken);
            }

            DataSetHelper.SetDataSource(FindResource("cvsPropertyList"), _ref.Property);
            DataSetHelper.SetDataSource(FindResource("cvsPermissionList"), _ref.Permission);
            // Rows marked Deleted are filtered out. The add and delete handlers reassign this
            // source after each change, so the list stays current.
            DataSetHelper.SetDataSource(FindResource("cvsProfilePermission"), _data.ProfilePermission.Where(x => x.RowState != DataRowState.Deleted));

            // Any earlier tracker is disposed before a new one snapshots the current row, so
            // CancelPart rolls back to the state at load.
            if (_cancelTracker != null) _cancelTracker.Dispose();
			_cancelTracker = new CancelTracker(GetCurrentRow());
			_cancelTracker.StartTracking();
        }

        private void ProfilePermission_RowChanged(object sender, DataRowChangeEventArgs e) {

        }

        private Defaults.dsdPropertyRef _ref = null;


        private dsdProfilePropertyHeirarchy.ProfilePropertyHierarchyDataTable _propData;

        /// <summary>
        /// Setting this rebinds two sources: properties with a ProfilePropertyID, and rows with a
        /// positive ParentProfilePropertyID.
        /// </summary>
        public dsdProfilePropertyHeirarchy.ProfilePropertyHierarchyDataTable ProfilePropertyData {
            get { return _propData; }
            set {
                _propData = value;
                DataSetHelper.SetDataSource(FindResource("cvsProfileProperty"), _propData.Where(x => !x.IsProfilePropertyIDNull()));
                DataSetHelper.SetDataSource(FindResource("cvsParentProfileProperty"), _propData.Where(x => x.ParentProfilePropertyID > 0));
            }
        }

        public dsdProfile.ProfileRow GetCurrentRow() {
            return DataSetHelper.GetDataRowFromViewSource<dsdProfile.ProfileRow>(FindResource("cvsProfile"));
        }

        private void cmdNew_Click(object sender, RoutedEventArgs e) {
        }
        
        /// <summary>
        /// A name made only of whitespace is rejected. The explicit UpdateSource calls copy what
        /// the three controls show into the row before saving, even if their bindings have not yet
        /// written back.
        /// </summary>
        private void cmdSave_Click(object sender, RoutedEventArgs e) {
			if (this.txtName.Text.Trim() == "") {
				BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show("A Name is Required!");
				return;
			}
			if (cboProfileType.SelectedItem == null) { 
				BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show("Select a Profile Type!");
				return;
			}
			txtName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			chkDeleted.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
			chkEnabled.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).UpdateSource();
			_manager.Save(false);
        }

        private void cmdSelectProfile_Click(object sender, RoutedEventArgs e) {
            var dlg = new ProfilePickerDialog { AllowMultiSelect = false, WindowStartupLocation = WindowStartupLocation.CenterScreen};
			if (dlg.ShowDialog() == true){
				// Assumes a dialog result of true always comes with a ProfileID; a null value
				// would throw InvalidOperationException here.
				var tmp = dlg.ProfileID.Value;
				GetCurrentRow().ParentProfileID = tmp;
			}
		}
		/// <summary>
		/// Unhooks the dataset events so the shared dataset no longer calls into this closed part,
		/// then always allows the close.
		/// </summary>
		public Boolean ClosePart() {
			if (_data != null) {
				_data.Profile.RowChanged -= Profile_RowChanged;
				_data.ProfilePermission.RowChanged -= ProfilePermission_RowChanged;
			}

            if (_cancelTracker != null) _cancelTracker.Dispose();
            _cancelTracker = null;
            _manager = null;
            _data = null;
			return true;
		}

		public void CancelPart() {
		    if (IsNewRow) GetCurrentRow().Delete();
		    else _cancelTracker.Rollback();
		}

        public FrameworkElement GetHeaderContent() {
            this.grd.Children.Remove(this.ribbonView);
            return this.ribbonView;
        }

		/// <summary>
		/// Only a commit (AcceptChanges) of the row being edited resets the view, so the form shows
		/// the saved values.
		/// </summary>
		void Profile_RowChanged(object sender, DataRowChangeEventArgs e) {
			if ((e.Action == DataRowAction.Commit) && (e.Row == GetCurrentRow())) 
				 DataSetHelper.ResetViewSource(FindResource("cvsProfile"));
		}

		private dsdProfile _data;

        /// <summary>
        /// The button's Tag holds the property name. The row is kept but its ID is set to null,
        /// which hides it from cvsProfileProperty.
        /// </summary>
        private void btnDeleteProperty_Click(object sender, RoutedEventArgs e) {
            var rowItem = (from x in _propData.Where(x => x.PropertyName == ((RadButton)sender).Tag.ToString()) select x).FirstOrDefault();
            if (rowItem != null) rowItem.SetProfilePropertyIDNull();
            DataSetHelper.SetDataSource(FindResource("cvsProfileProperty"), _propData.Where(x => !x.IsProfilePropertyIDNull()));
        }

        private void btnAddProperty_Click(object sender, RoutedEventArgs e) {
            if (cboPropertySelect.SelectedItem != null) {
                var rowItem = (from x in _propData.Where(x => x.PropertyName == cboPropertySelect.SelectedValue.ToString()) select x).FirstOrDefault();
                // Three cases: an unknown name adds a row with -1 IDs, a hidden row is shown again
                // by setting its ID to -1, and a row already visible is left unchanged, so no
                // duplicate is made.
                if (rowItem == null) _propData.AddProfilePropertyHierarchyRow(-1, -1, cboPropertySelect.SelectedValue.ToString(), "", "", "", "");
                else if (rowItem.IsProfilePropertyIDNull()) rowItem.ProfilePropertyID = -1;
                DataSetHelper.SetDataSource(FindResource("cvsProfileProperty"), _propData.Where(x => !x.IsProfilePropertyIDNull()));
            }
        }

        private void btnAddPermission_Click(object sender, RoutedEventArgs e) {
            if (cboPermissionSelect.SelectedItem != null) {
                // A permission is added only if no row with this key remains undeleted, and the
                // new row is linked to the first Profile row.
                var rowItem = (from x in _data.ProfilePermission.Where(x => x.RowState != DataRowState.Deleted && x.PermissionKey == cboPermissionSelect.SelectedValue.ToString()) select x).FirstOrDefault();
                if (rowItem == null) _data.ProfilePermission.AddProfilePermissionRow(_data.Profile.FirstOrDefault(), cboPermissionSelect.SelectedValue.ToString());
                DataSetHelper.SetDataSource(FindResource("cvsProfilePermission"), _data.ProfilePermission.Where(x => x.RowState != DataRowState.Deleted));
            }
        }

        private void btnDeletePermission_Click(object sender, RoutedEventArgs e) {
            var rowItem= (from x in _data.ProfilePermission.Where(x => x.RowState != DataRowState.Deleted && x.PermissionKey == ((RadButton)sender).Tag.ToString()) select x).FirstOrDefault();
            // Delete marks an existing row as Deleted for the save; a row that was only added is
            // removed outright.
            if (rowItem != null) rowItem.Delete();
            DataSetHelper.SetDataSource(FindResource("cvsProfilePermission"), _data.ProfilePermission.Where(x => x.RowState != DataRowState.Deleted));
        }
    }
}
