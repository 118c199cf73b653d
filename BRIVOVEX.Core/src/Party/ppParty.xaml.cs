/*
 * WPF user control that edits one party record through a PartyManager, which must be assigned
 * through Manager before the control loads. On first load it binds the view source, snapshots the
 * current row in a CancelTracker for rollback, applies read-only access and binds hotkeys. Saves
 * refresh the snapshot, and ClosePart releases the hotkeys, the tracker and the manager. It also
 * moves keyboard focus to a field named by a validation entry and keeps the FTZ code field in step
 * with the FTZ checkbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.Validations;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Utility;
using BRIVOVEX.Core.Profile;
using BRIVOVEX.Core.Utility.Undo;

namespace BRIVOVEX.Core.Party {
	/// <summary>
	/// Interaction logic for ppParty.xaml
	/// </summary>
	public partial class ppParty : UserControl, IPart, ISupportValidationFocus, ISupportKeyboardShortcuts {
		PartyManager _manager;
		private string _title = "Party Editor";
		private bool _isLoaded = false;
		private PARTY_PAYLOAD _payload;
		private HotkeyCommands _hotkey = new HotkeyCommands();
		private CancelTracker _cancelTracker = null;
		private CollectionViewSource _cvsParty;

		public event EventHandler PartTitleChanged;
		private dsdValidation.ValidationRefRow _lastValRefRow = null;

		public ppParty() {
			InitializeComponent();

			// The designer has no manager or data, so setup stops before the view source lookup.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
				return;

			_cvsParty = (CollectionViewSource)this.FindResource("cvsParty");
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			// Loaded can fire again when the control is re-attached to the visual tree, and this
			// flag limits setup to the first time.
			if (_isLoaded)
				return;

			_isLoaded = true;
			// Validation events stay unbound while the view is attached and the tracker starts,
			// and they are bound again afterwards.
			_manager.Unbind_AllValidationEvents();

			DataSetHelper.SetPartView(this, _cvsParty);
			_payload = _manager.Payload;

			if (_cancelTracker != null)
				_cancelTracker.Dispose();
			// The tracker keeps the row's values as loaded, and CancelPart rolls an existing row
			// back to them.
			_cancelTracker = new CancelTracker(GetCurrentRow());
			_cancelTracker.StartTracking();

			SetUserControlAccess();
			_manager.Bind_AllValidationEvents();
			BindHotkeys(_manager.Viewer.MainWindow);
		}

		public dsdParty.DG35Party_PartyRow GetCurrentRow() {
			return DataSetHelper.GetDataRowFromViewSource<dsdParty.DG35Party_PartyRow>(_cvsParty);
		}

		public string PartTitle {
			get {
				return _title;
			}

			set {
				_title = value;
				if (PartTitleChanged != null)
					PartTitleChanged(this, new EventArgs());
			}
		}

		public ManagerBase Manager {
			get {
				return _manager;
			}
			set {
				// A manager that is not a PartyManager throws an InvalidCastException here.
				_manager = (PartyManager)value;
			}
		}

		public bool IsNewRow {
			get;
			set;
		}

		public bool ClosePart() {
			UnbindHotkeys();
			if (_cancelTracker != null)
				_cancelTracker.Dispose();
			_cancelTracker = null;
			_manager = null;
			return true;
		}

		public void CancelPart() {
			// A new row has no saved state to return to, so cancelling removes the row instead of
			// rolling it back.
			if (IsNewRow)
				GetCurrentRow().Delete();
			else
				_cancelTracker.Rollback();
		}

		public HotkeyCommands HotKeys {
			get {
				return _hotkey;
			}
		}

		public void BindHotkeys(FrameworkElement parent) {
			HotKeys.HelpHotkeyCommand = HotkeyHelp_Execute;
			// Read-only mode keeps only the help shortcut.
			if (!_manager.ReadOnly) {
				HotKeys.SaveHotkeyCommand = HotkeySave_Execute;
				HotKeys.ValidateHotkeyCommand = HotkeyValidate_Execute;
			}

			HotKeys.BindCommands(parent);
		}

		public void UnbindHotkeys() {
			HotKeys.UnbindCommands();
		}

		private void HotkeyHelp_Execute(object sender, ExecutedRoutedEventArgs e) {
			HotkeyHelpWindow.ShowHelp();
		}

		private void HotkeySave_Execute(object sender, ExecutedRoutedEventArgs e) {
			SaveItem();
		}

		private void HotkeyValidate_Execute(object sender, ExecutedRoutedEventArgs e) {
			ValidateItem();
		}

		private void SetUserControlAccess() {
			if (_manager.ReadOnly) {
				grpFile.IsEnabled = false;
			}
		}

		private void cmdSave_Click(object sender, RoutedEventArgs e) {
			SaveItem();
		}

		private void cmdValidate_Click(object sender, RoutedEventArgs e) {
			ValidateItem();
		}

		private void SaveItem() {
			// Pushes the text of the focused box into its source first, so an edit that is not yet
			// committed is part of the save.
			CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);
			// A saved record gets a fresh snapshot, so a later cancel returns to the saved values.
			if (_manager.Save(true)) {
				if (_cancelTracker != null)
					_cancelTracker.Dispose();
				_cancelTracker = new CancelTracker(GetCurrentRow());
				_cancelTracker.StartTracking();
			}
			CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
		}

		private void ValidateItem() {
			CurrentTextBoxHelper.UpdateCurrentTextBoxSource(true);
			_manager.ValidateParty();
			CurrentTextBoxHelper.RestoreCurrentTextBoxSelection();
		}

		private void cmdProfilePicker_Click(object sender, RoutedEventArgs e) {
			try {
				// The finally block removes the blur even if the dialog throws.
				this.Manager.Viewer.BlurWindow(true);

				ProfilePickerDialog d = new ProfilePickerDialog();
				d.AllowMultiSelect = false;
				bool? result = d.ShowDialog();
				if (result == true)
					GetCurrentRow().ProfileID = d.ProfileID.Value;
			}
			finally {
				this.Manager.Viewer.BlurWindow(false);
			}

		}
		#region ISupportValidationFocus Members

		public void SetFocusToValidation(dsdValidation.ValidationRefRow valRefRow) {
			// The entry is kept so RefreshValidationFocus can apply it again later.
			_lastValRefRow = valRefRow;
			RefreshValidationFocus();
		}

		public void RefreshValidationFocus() {
			dsdParty.DG35Party_PartyRow partyRow = GetCurrentRow();
			if (_lastValRefRow == null || partyRow == null)
				return;


			// If child parts refuse to close, focus is left where it is.
			if (!this.Manager.Viewer.CloseChildParts(this, false))
				return;

			// Only entries for the party table move focus. Setting the column's flag in
			// FocusFields selects that field.
			switch (_lastValRefRow.TableName) {
				case "DG35Party_Party":
					partyRow.FocusFields[_lastValRefRow.ColumnName] = true;
					break;
			}
		}
		#endregion

		private void FTZ_Checked(object sender, RoutedEventArgs e) {
			lblFTZCode.IsEnabled = true;
			txtFTZCode.IsEnabled = true;
		}

		private void FTZ_Unchecked(object sender, RoutedEventArgs e) {
			// Works on the first party row of the payload. With no rows, the FTZ fields stay as
			// they are.
			if (_payload.Data.DG35Party_Party.Count() > 0) {
				dsdParty.DG35Party_PartyRow pRow = _payload.Data.DG35Party_Party[0];
				if (!pRow.IsFTZCodeNull() && pRow.FTZCode != "") {
					if (Utility.MsgBox.MsgBox.Show("Unchecking the FTZ checkbox will clear the value in FTZ Code. Do you wish to continue?",
						"Reset FTZ Code?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
						lblFTZCode.IsEnabled = false;
						txtFTZCode.IsEnabled = false;
						pRow.SetFTZCodeNull();
					}
					else {
						// Declining restores the checkbox and marks the event handled, so the FTZ
						// code is kept.
						GetCurrentRow().IsFTZ = true;
						e.Handled = true;
					}
				}
				else {
					lblFTZCode.IsEnabled = false;
					txtFTZCode.IsEnabled = false;
					pRow.SetFTZCodeNull();
				}
			}

		}

		private void btnCheckAll_Click(object sender, RoutedEventArgs e) {
			// Every CheckBox anywhere under grdCategories is set, not only the direct children.
			IEnumerable<CheckBox> checkboxes = UIHelper.FindVisualChildren<CheckBox>(grdCategories);

			foreach (CheckBox chk in checkboxes)
				chk.IsChecked = true;
		}

		private void btnUncheckAll_Click(object sender, RoutedEventArgs e) {
			IEnumerable<CheckBox> checkboxes = UIHelper.FindVisualChildren<CheckBox>(grdCategories);

			foreach (CheckBox chk in checkboxes)
				chk.IsChecked = false;
		}

	}
}
